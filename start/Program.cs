/*
 * Runs a line-based script against a Host in one process and prints each command's result. Main
 * builds the Host in a fresh folder, drops blank and '#' lines, and echoes each remaining line as
 * '> line'. It then prints either Run's answer or the innermost exception's message, so one
 * failing command never stops the script. Run dispatches on the first word and finds types by name
 * in the add-on assembly by reflection. Save, Store and Argument turn text into property values,
 * method arguments and typed values.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web.Mvc;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.Shell.ContentQuery;
using EPiServer.Shell.ObjectEditing;
using EPiServer.Shell.Services.Rest;
using Garveno.Translate;
using Newtonsoft.Json;

namespace Start
{
    /// <summary>
    /// Runs a script of commands (files given as arguments, else standard input), one a line:
    ///   new TYPE PARENT-ID NAME [PROPERTY=VALUE ...]     save content of a type (PageData, BlockData or one
    ///                                                    of the add-on's) in the master language (en); a '_'
    ///                                                    in a value is a space, a ContentArea takes ids
    ///                                                    parted by commas
    ///   print ID [LANGUAGE]                              print content as JSON
    ///   store NAME get|post|put|delete [ARGUMENT ...]    call a [RestStore] and print its answer
    ///   job NAME                                         run a [ScheduledPlugIn] job's Execute
    ///   platform                                         let the queue provider answer
    ///   select TYPE PROPERTY                             list the choices of a property's selection factory
    ///   query NAME [ID]                                  run the content query of that name for content ID (as
    ///                                                    the edit-mode UI does) and print the content it returns
    /// State lives for the run; bucket folders lie under ./.data, queue folders under ./queues.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Reference loops in content graphs are skipped, and every serialization error is marked
        /// handled, so a member that throws while being read is left out instead of failing the
        /// whole print.
        /// </summary>
        private static readonly JsonSerializerSettings Json = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Formatting = Formatting.Indented,
            Error = (sender, e) => e.ErrorContext.Handled = true
        };

        public static int Main(string[] args)
        {
            // Any value, even an empty one, turns on log4net's basic console logging.
            if (Environment.GetEnvironmentVariable("START_LOG") != null) log4net.Config.BasicConfigurator.Configure();
            // Non-numeric text throws here, before the host exists, and ends the run with an
            // unhandled exception.
            int port = int.Parse(ConfigurationManager.AppSettings["ContentApiPort"] ?? "5123");
            // The folder name is a 14-digit UTC stamp to the second, so two runs started in the
            // same second share a folder.
            using (var host = new Host(Path.Combine(".data", DateTime.UtcNow.ToString("yyyyMMddHHmmss")), port))
            {
                // Script files are read whole and joined in argument order; with no arguments, all
                // of standard input is read before any command runs.
                var lines = args.Length > 0 ? args.SelectMany(File.ReadAllLines) : ReadAll(Console.In);
                // Trim also drops the carriage return that splitting on '\n' leaves on CRLF input.
                // The '#' test runs on the trimmed line, so indented comment lines are skipped
                // too.
                foreach (var line in lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
                {
                    Console.WriteLine("> " + line);
                    try
                    {
                        Console.WriteLine(Run(host, line));
                    }
                    catch (Exception e)
                    {
                        // GetBaseException unwraps the TargetInvocationException that reflective
                        // Invoke calls add, so the printed message is the add-on's own.
                        Console.WriteLine("error: " + (e.GetBaseException().Message));
                    }
                }
            }
            // Always 0, even when commands failed; failures show only as error lines.
            return 0;
        }

        private static string[] ReadAll(TextReader reader)
        {
            return reader.ReadToEnd().Split('\n');
        }

        public static string Run(Host host, string line)
        {
            // At most four parts, so the last part keeps the rest of the line with its spaces:
            // store s post {"a": 1} gives store, s, post and {"a": 1}.
            var words = line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "new":
                    // The new command is split without a limit, since each PROPERTY=VALUE is its
                    // own word.
                    var all = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // Single throws when no type, or more than one, has that simple name and
                    // implements IContent.
                    var type = new[] { typeof(PageData), typeof(BlockData) }.Concat(typeof(Workspace).Assembly.GetTypes()).Single(t => t.Name == all[1] && typeof(IContent).IsAssignableFrom(t));
                    // Picks the GetDefault<T>(ContentReference, object) overload and closes it
                    // over the chosen type, which is known only at run time.
                    var getDefault = host.Repository.GetType().GetMethod("GetDefault", new[] { typeof(ContentReference), typeof(object) }).MakeGenericMethod(type);
                    // PARENT-ID is parsed by ContentReference, the language is fixed to en, and
                    // NAME together with the property words goes to Save.
                    return Save(host, (IContent)getDefault.Invoke(host.Repository, new object[] { new ContentReference(all[2]), "en" }), all.Skip(3).ToArray());
                case "print":
                    // Without a language argument, the master language is read.
                    var language = words.Length > 2 ? new LanguageSelector(words[2]) : LanguageSelector.MasterLanguage();
                    return JsonConvert.SerializeObject(host.Repository.Get<IContent>(new ContentReference(words[1]), language), Json);
                case "store":
                    return Store(host, words[1], words[2], words.Length > 3 ? words[3] : null);
                case "job":
                    // The job type is found by name among types marked ScheduledPlugIn, and its
                    // Execute must take no parameters.
                    var job = typeof(Workspace).Assembly.GetTypes().Single(t => t.Name == words[1] && t.IsDefined(typeof(ScheduledPlugInAttribute)));
                    var execute = job.GetMethod("Execute", Type.EmptyTypes);
                    // A static Execute is called without an instance; otherwise the container
                    // supplies one. Convert.ToString turns a null result into an empty string.
                    return Convert.ToString(execute.Invoke(execute.IsStatic ? null : host.Container.GetInstance(job), null));
                case "select":
                    var owner = typeof(Workspace).Assembly.GetTypes().Single(t => t.Name == words[1] && typeof(IContent).IsAssignableFrom(t));
                    var property = owner.GetProperty(words[2]);
                    // Takes the factory type of the first SelectOne or SelectMany attribute; First
                    // throws if the property has neither.
                    var factory = property.GetCustomAttributes().Select(a => (a as SelectOneAttribute)?.SelectionFactoryType ?? (a as SelectManyAttribute)?.SelectionFactoryType).First(t => t != null);
                    // The metadata carries only the property name and its attributes, which is all
                    // the factory gets to read here.
                    var metadata = new ExtendedMetadata { PropertyName = property.Name, Attributes = property.GetCustomAttributes() };
                    return JsonConvert.SerializeObject(((ISelectionFactory)host.Container.GetInstance(factory)).GetSelections(metadata), Json);
                case "query":
                    var query = host.Container.GetInstance<IContentQuery>();
                    // Only the container's IContentQuery is checked; a name other than its Name is
                    // refused rather than searched for.
                    if (query.Name != words[1])
                        throw new ArgumentException("no content query " + words[1]);
                    // Without an id, the query runs with EmptyReference.
                    var parameters = new ContentQueryParameters { ReferenceId = words.Length > 2 ? new ContentReference(words[2]) : ContentReference.EmptyReference };
                    // Prints one line per result as 'link name'; no results prints an empty line.
                    return string.Join(Environment.NewLine, query.ExecuteQuery(parameters).Select(c => c.ContentLink + " " + c.Name));
                case "platform":
                    host.AnswerFromPlatform();
                    return "answered";
                default:
                    throw new ArgumentException("unknown command " + words[0]);
            }
        }

        private static string Save(Host host, IContent content, string[] words)
        {
            // words[0] is NAME. Every later word must contain '=', or pair[1] throws
            // IndexOutOfRangeException.
            content.Name = words[0];
            // The split limit of 2 keeps any further '=' in the value: Title=a=b sets Title to
            // a=b.
            foreach (var pair in words.Skip(1).Select(w => w.Split(new[] { '=' }, 2)))
            {
                // Underscores become spaces, so a value cannot hold a literal underscore.
                var text = pair[1].Replace('_', ' ');
                var property = content.GetType().GetProperty(pair[0]);
                // A name with no CLR property is added as a language-specific long string property
                // in the content's property collection. Otherwise, a nullable property type is
                // converted through its underlying type, so int? takes Argument's int.
                if (property == null)
                    ((ContentData)content).Property.Add(pair[0], new PropertyLongString { Name = pair[0], Value = text, IsLanguageSpecific = true });
                else if (property.PropertyType == typeof(ContentArea))
                {
                    var area = new ContentArea();
                    // Main=5,7 adds two items, linking content 5 and 7 in that order.
                    foreach (var id in text.Split(','))
                        area.Items.Add(new ContentAreaItem { ContentLink = new ContentReference(id) });
                    property.SetValue(content, area);
                }
                else
                    property.SetValue(content, Argument(text, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType));
            }
            // Published without an access check; the text of the new reference is the command's
            // output.
            return host.Repository.Save(content, SaveAction.Publish, AccessLevel.NoAccess).ToString();
        }

        /// <summary>
        /// Calls the store's method for the verb whose parameter count is nearest the arguments
        /// given (a JSON text counts as one); missing arguments are null.
        /// </summary>
        private static string Store(Host host, string name, string verb, string arguments)
        {
            // Single throws when no type, or more than one, carries a RestStore with that name.
            var type = typeof(Workspace).Assembly.GetTypes().Single(t => t.GetCustomAttribute<RestStoreAttribute>()?.StoreName == name);
            // Text starting with { or [ is one JSON argument; anything else is split on spaces, so
            // '5 en' gives two arguments.
            var given = arguments == null ? new string[0] : arguments.TrimStart().StartsWith("{") || arguments.TrimStart().StartsWith("[") ? new[] { arguments } : arguments.Split(' ');
            // The verb matches regardless of case. With one argument, methods of 0 and 2
            // parameters tie at distance 1, and whichever GetMethods lists first wins; First
            // throws if no method has the verb's name.
            var method = type.GetMethods().Where(m => string.Equals(m.Name, verb, StringComparison.OrdinalIgnoreCase))
                .OrderBy(m => Math.Abs(m.GetParameters().Length - given.Length)).First();
            // Parameters beyond the given arguments get null, and arguments beyond the parameters
            // are dropped.
            var values = method.GetParameters().Select((p, i) => i < given.Length ? Argument(given[i], p.ParameterType) : null).ToArray();
            var result = method.Invoke(host.Container.GetInstance(type), values);
            if (result is Task task)
            {
                // Blocks until the task ends; a faulted task rethrows its exception here.
                task.GetAwaiter().GetResult();
                // Result is read by reflection because the task's result type is not known here; a
                // task type without Result leaves result null.
                result = task.GetType().GetProperty("Result")?.GetValue(task);
            }
            // RestResult and JsonResult are unwrapped to their Data, so only the payload is
            // printed.
            var data = (result as RestResult)?.Data ?? (result as JsonResult)?.Data ?? result;
            return JsonConvert.SerializeObject(data, Json);
        }

        private static object Argument(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            if (type == typeof(ContentReference))
                return new ContentReference(text);
            // Invariant culture makes 1.5 parse the same way on every machine. Text that does not
            // convert throws, which Main prints as an error line.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
