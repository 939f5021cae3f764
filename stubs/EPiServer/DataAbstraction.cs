// Stand-in for the EPiServer CMS host (not the real product): EPiServer.DataAbstraction (content
// types, language branches, scheduled jobs), kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace EPiServer.DataAbstraction
{
    public class ContentType
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public Guid GUID { get; set; }
    }

    public class LanguageBranch
    {
        public LanguageBranch(CultureInfo culture)
        {
            Culture = culture;
            Name = culture.NativeName;
            Enabled = true;
        }

        public CultureInfo Culture { get; }
        public string LanguageID => Culture.Name;
        public string Name { get; set; }
        public bool Enabled { get; set; }

        public override string ToString()
        {
            return LanguageID;
        }
    }

    public interface ILanguageBranchRepository
    {
        IList<LanguageBranch> ListEnabled();
        void Save(LanguageBranch languageBranch);
    }

    public class LanguageBranchRepository : ILanguageBranchRepository
    {
        /// <summary>
        /// Languages live only in this list, so a new repository lists nothing until Save is
        /// called; the real repository reads and writes the CMS database.
        /// </summary>
        private readonly List<LanguageBranch> _branches = new List<LanguageBranch>();

        public IList<LanguageBranch> ListEnabled()
        {
            return _branches.Where(b => b.Enabled).ToList();
        }

        public void Save(LanguageBranch languageBranch)
        {
            _branches.RemoveAll(b => b.LanguageID == languageBranch.LanguageID);
            _branches.Add(languageBranch);
        }
    }

    public enum ScheduledIntervalType
    {
        None = 0,
        Milliseconds = 1,
        Seconds = 2,
        Minutes = 3,
        Hours = 4,
        Days = 5,
        Weeks = 6,
        Months = 7,
        Years = 8
    }

    /// <summary>A registered job: a static method (MethodName) of a type (TypeName, AssemblyName).</summary>
    public class ScheduledJob
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string MethodName { get; set; }
        public string TypeName { get; set; }
        public string AssemblyName { get; set; }
        public bool IsStaticMethod { get; set; }
        public DateTime NextExecution { get; set; }
        public ScheduledIntervalType IntervalType { get; set; }
        public int IntervalLength { get; set; }
        public bool IsEnabled { get; set; }
        public string LastExecutionMessage { get; private set; }
        public bool HasLastExecutionFailed { get; private set; }

        /// <summary>Runs the job's method now and keeps its result text (or the failure) as the last message.</summary>
        public void Execute(bool manually)
        {
            var typeName = TypeName.Replace('/', '.');
            var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == AssemblyName)
                .Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
            if (type == null)
                throw new TypeLoadException("Type " + typeName + " not found in " + AssemblyName);
            try
            {
                var method = type.GetMethod(MethodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance, null, Type.EmptyTypes, null);
                var result = method.Invoke(method.IsStatic ? null : Activator.CreateInstance(type), null);
                LastExecutionMessage = result as string;
                HasLastExecutionFailed = false;
            }
            catch (TargetInvocationException e)
            {
                LastExecutionMessage = e.InnerException?.Message;
                HasLastExecutionFailed = true;
            }
        }
    }

    public interface IScheduledJobRepository
    {
        IEnumerable<ScheduledJob> List();
        ScheduledJob Get(string methodName, string typeName, string assemblyName);
        void Save(ScheduledJob job);
        void Delete(Guid id);
    }

    public class ScheduledJobRepository : IScheduledJobRepository
    {
        /// <summary>
        /// Jobs live only in this list and are lost with the instance; the real repository stores
        /// them in the CMS database.
        /// </summary>
        private readonly List<ScheduledJob> _jobs = new List<ScheduledJob>();

        public virtual IEnumerable<ScheduledJob> List()
        {
            lock (_jobs)
                return _jobs.ToList();
        }

        public virtual ScheduledJob Get(string methodName, string typeName, string assemblyName)
        {
            return List().FirstOrDefault(j => j.MethodName == methodName && j.TypeName == typeName && j.AssemblyName == assemblyName);
        }

        public virtual void Save(ScheduledJob job)
        {
            lock (_jobs)
            {
                if (job.ID == Guid.Empty)
                    job.ID = Guid.NewGuid();
                _jobs.RemoveAll(j => j.ID == job.ID);
                _jobs.Add(job);
            }
        }

        public virtual void Delete(Guid id)
        {
            lock (_jobs)
                _jobs.RemoveAll(j => j.ID == id);
        }
    }

    public static class SystemTabNames
    {
        public const string Content = "Information";
        public const string Settings = "Advanced";
    }
}
