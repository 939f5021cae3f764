/*
 * Registers a static scheduled job with the CMS scheduler and, when it runs, sends a heartbeat to
 * the translation platform. The heartbeat carries the connector's assembly version, host name, an
 * IPv4 address and the source and target account ids read from the first workspace under the root
 * page. Install and Uninstall both find an existing registration through GetInstalledJob, which
 * matches on the method name, type name and the lazily cached AssemblyName, so that Install never
 * adds a second registration. Execute sends nothing unless a matching job is registered and a
 * workspace exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using Garveno.Translate.Helpers;
using com.garnonex.model.Event;
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;
using FenbeRio.Common.Models;
using com.garnonex.provider;
using EPiServer.PlugIn;

namespace Garveno.Translate
{
    [ScheduledPlugIn(DisplayName = "Translation heartbeat job",
        Description = "Sending a Heartbeat Message from FenbeRio to the Clay Tablet Platform")]
    public class TranslationHeartbeatJob
    {
        /// <summary>
        /// Type name whose dot-separated form is stored on the registration; GetInstalledJob tries
        /// both forms.
        /// </summary>
        private const string _typeName = "Garveno/Translate/TranslationHeartbeatJob";
        private static string _assemblyName = null;
        private static System.Xml.Serialization.XmlSerializer _wrappedAssetSerializer;
        private readonly Helpers.ISourceXmlParser sourceXmlParser;

        private static string AssemblyName
        {
            get
            {
                // The name is computed once and reused; an empty value counts as not yet computed.
                if (!string.IsNullOrEmpty(_assemblyName))
                    return _assemblyName;
                _assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                return _assemblyName;
            }
        }

        /// <summary>
        /// Deletes the registration only if one is found; otherwise it does nothing.
        /// </summary>
        public static void Uninstall()
        {
            var scheduledJobRepository = ServiceLocator.Current.GetInstance<IScheduledJobRepository>();
            var installedJob = GetInstalledJob(scheduledJobRepository);

            if (installedJob != null)
            {
                scheduledJobRepository.Delete(installedJob.ID);
            }
        }

        private static ScheduledJob GetInstalledJob(IScheduledJobRepository scheduledJobRepository)
        {
            // Writes every registered job name to the console; this has no effect on the result.
            foreach (var item in scheduledJobRepository.List())
            {
                Console.WriteLine(item.Name);
            }
            // Tries the slash form first, then the dot form, e.g.
            // "Garveno.Translate.TranslationHeartbeatJob"; returns null when neither is
            // registered.
            return scheduledJobRepository.Get("Execute", _typeName, AssemblyName) ??
                   // tries to get the job installed by Add-ons browser in the IDE (has menu item Install Scheduled Jobs)
                   scheduledJobRepository.Get("Execute", _typeName.Replace("/", "."), AssemblyName);
        }

        /// <summary>
        /// Install can run more than once: an existing registration makes it return early.
        /// </summary>
        public static void Install()
        {
            //Check if task is already installed
            var scheduledJobRepository = ServiceLocator.Current.GetInstance<IScheduledJobRepository>();
            var installedJob = GetInstalledJob(scheduledJobRepository);

            if (installedJob != null)
            {
                return;
            }


            // Points the scheduler at the static Execute, with a first run at midnight today and a
            // repeat every 30 weeks.
            var job = new ScheduledJob
            {
                Name = "Translation heartbeat job",
                MethodName = "Execute",
                TypeName = _typeName.Replace("/", "."),
                AssemblyName = AssemblyName,
                IsStaticMethod = true,
                NextExecution = DateTime.Today,
                IntervalType = ScheduledIntervalType.Weeks,
                IntervalLength = 30,
                IsEnabled = true
            };
            scheduledJobRepository.Save(job);
        }

        public TranslationHeartbeatJob(Helpers.ISourceXmlParser sourceXmlParser)
        {
            this.sourceXmlParser = sourceXmlParser;
        }

        /// <summary>
        /// The returned text is the job's result message.
        /// </summary>
        public static string Execute()
        {
            // Picks the registered jobs whose assembly name starts with the prefix, ignoring case;
            // the null-conditional operator allows for List() returning null.
            var job = ServiceLocator.Current.GetInstance<IScheduledJobRepository>().List()?.Where(x=>x.AssemblyName.StartsWith("FenbeRio.EPiServer", StringComparison.OrdinalIgnoreCase));
            // When job is null, the lifted comparison null > 0 is false, so the method falls
            // through to "No job available".
            if (job?.Count() > 0)
            {
                //get workspace that connects to Platform
                var workspace = ServiceLocator.Current.GetInstance<IContentRepository>().GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
                // With no workspace, nothing is sent, but the method returns the same message as a
                // successful run.
                if (workspace == null)
                {
                    return "Cycle has been run";
                }

                // The account providers are built from the workspace's XML settings and supply the
                // ids set further down.
                var sourceProvider = new SourceAccountProvider(workspace.SourceXML);
                var targetProvider = new TargetAccountProvider(workspace.TargetXML);
                //Create HeartBeat
                var s = new HeartBeat();
                // Version comes from the executing assembly, so it changes whenever the assembly
                // version changes.
                s.setSignature(
                    "Version of the Connector ie FenbeRio." + Assembly.GetExecutingAssembly().GetName().Version.ToString());
                s.setSessionStartTime(DateTime.Now);
                s.setHealthState(HealthState.GREEN);
                s.setCreateDate(DateTime.Now);
                s.setHostName(Environment.GetEnvironmentVariable("COMPUTERNAME"));

                var host = Dns.GetHostAddresses(Dns.GetHostName());
                var hostIpAddress = string.Empty;
                // Each IPv4 address overwrites the previous one, so the last one wins: with two
                // IPv4 addresses the second is sent, and with none an empty string is sent.
                foreach (var ip in host.Where(ip => ip.AddressFamily == AddressFamily.InterNetwork))
                {
                    hostIpAddress = ip.ToString();
                }

                s.setIP(hostIpAddress);
                s.setSourceAccountId(sourceProvider.get().getId());
                s.setTargetAccountId(targetProvider.get().getId());

                //send Heartbeat
                ClayTabletHelper.SendHeartBeat(workspace, s);
                return "Cycle has been run";
            }
            return "No job available";
        }
    }
}
