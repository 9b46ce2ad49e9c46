// Stand-in for the host program (not the real platform): it loads the add-in assemblies named on its command line,
// calls each IQuariLio's OnRegister/OnInit/OnInitGui, registers each IEplAction under the name its OnRegister gives,
// runs the action calls that follow ("ActionName /name:value ..."), or reads them one per line from standard input,
// prints each call's return value, the context's parameters and the strings the action handed back, then calls OnExit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Quadato.DorvaLix.ApplicationFramework;

namespace Quadato.HostRunner
{
    public class Runner
    {
        private readonly List<IQuariLio> m_addIns = new List<IQuariLio>();
        private readonly List<string> m_folders = new List<string>();
        private readonly TextWriter m_out;

        public Runner(TextWriter output)
        {
            m_out = output;
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string file = new AssemblyName(e.Name).Name + ".dll";
                string path = m_folders.Select(f => Path.Combine(f, file)).FirstOrDefault(File.Exists);
                return path != null ? Assembly.LoadFrom(path) : null;
            };
        }

        /// <summary>Loads an add-in assembly: registers its add-ins and its actions.</summary>
        public void Load(string path)
        {
            string full = Path.GetFullPath(path);
            m_folders.Add(Path.GetDirectoryName(full));
            Assembly assembly = Assembly.LoadFrom(full);
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (Type type in types)
            {
                try
                {
                    Register(type);
                }
                catch (Exception e)   // e.g. a WPF type, which Mono cannot load
                {
                    m_out.WriteLine(type.Name + " not loaded: " + e.Message);
                }
            }
        }

        private void Register(Type type)
        {
            if (type.IsAbstract || type.IsInterface || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return;
            if (typeof(IQuariLio).IsAssignableFrom(type))
            {
                var addIn = (IQuariLio)Activator.CreateInstance(type, true);
                bool loadOnStart = true;
                Call(type.Name + ".OnRegister", () => addIn.OnRegister(ref loadOnStart));
                m_addIns.Add(addIn);
            }
            if (typeof(IEplAction).IsAssignableFrom(type))
            {
                IEplAction action = null;
                Call(type.Name + " (action)", () => (action = (IEplAction)Activator.CreateInstance(type, true)) != null);
                if (action == null)
                    return;
                string name = "";
                int ordinal = 0;
                if (action.OnRegister(ref name, ref ordinal) && !string.IsNullOrEmpty(name))
                    ActionManager.Register(name, action);
            }
        }

        /// <summary>Calls OnInit and OnInitGui of every add-in loaded, then sends "onMainStart".</summary>
        public void Init()
        {
            foreach (IQuariLio addIn in m_addIns)
                Call(addIn.GetType().Name + ".OnInit", addIn.OnInit);
            foreach (IQuariLio addIn in m_addIns)
                Call(addIn.GetType().Name + ".OnInitGui", addIn.OnInitGui);
            Call("onMainStart", () => new EventManager().Send("onMainStart", new EventParameterString()) >= 0);
        }

        /// <summary>Runs one call "ActionName /name:value ..." and prints its result, the context's parameters and strings.</summary>
        public bool Run(string commandLine)
        {
            var ctx = new ActionCallingContext();
            string name = CommandLineInterpreter.Parse(commandLine, ctx);
            if (name.Length == 0)
                return false;
            bool result = false;
            try
            {
                result = new CommandLineInterpreter().Execute(name, ctx);
                m_out.WriteLine(name + " -> " + result);
            }
            catch (Exception e)
            {
                m_out.WriteLine(name + " failed: " + e.Message);
            }
            foreach (string parameter in ctx.GetParameters())
            {
                string value = "";
                ctx.GetParameter(parameter, ref value);
                m_out.WriteLine("  " + parameter + " = " + value);
            }
            foreach (string text in ctx.GetStrings())
                m_out.WriteLine("  string: " + text);
            return result;
        }

        /// <summary>Sends the host's end event and calls OnExit of every add-in.</summary>
        public void Exit()
        {
            new EventManager().Send("Eplan.EplApi.OnMainEnd", new EventParameterString());
            foreach (IQuariLio addIn in m_addIns)
                Call(addIn.GetType().Name + ".OnExit", addIn.OnExit);
        }

        private void Call(string what, Func<bool> call)
        {
            try
            {
                if (!call())
                    m_out.WriteLine(what + " returned false");
            }
            catch (Exception e)
            {
                m_out.WriteLine(what + " failed: " + (e.InnerException ?? e).Message);
            }
        }

        public static int Main(string[] args)
        {
            var runner = new Runner(Console.Out);
            int i = 0;
            for (; i < args.Length && args[i].EndsWith(".dll", StringComparison.OrdinalIgnoreCase); i++)
                runner.Load(args[i]);
            for (; i < args.Length && args[i].StartsWith("/") && args[i].Contains(":"); i++) { }   // /user: /password: /license:
            for (; i < args.Length && args[i].EndsWith(".dll", StringComparison.OrdinalIgnoreCase); i++)
                runner.Load(args[i]);
            runner.Init();
            if (i < args.Length && args[i].Equals("QuadatoServer", StringComparison.OrdinalIgnoreCase))
            {
                var switches = new ActionCallingContext();
                CommandLineInterpreter.Parse(string.Join(" ", args, i, args.Length - i), switches);
                string port = "", serverName = "";
                switches.GetParameter("EPLANSERVERPORT", ref port);
                switches.GetParameter("EPLANSERVERNAME", ref serverName);
                RemotingServer.Serve(int.Parse(port), serverName);
                runner.Exit();
                return 0;
            }
            // The rest of the command line is one or more calls; each starts with an action name (not "/...").
            var calls = new List<string>();
            for (; i < args.Length; i++)
            {
                if (!args[i].StartsWith("/") || calls.Count == 0) calls.Add(args[i]);   // a call, maybe with its own switches
                else calls[calls.Count - 1] += " " + (args[i].Contains(" ") ? "\"" + args[i] + "\"" : args[i]);
            }
            foreach (string call in calls)
                runner.Run(call);
            string line;
            while (args.Length == i && calls.Count == 0 && (line = Console.ReadLine()) != null)
                runner.Run(line);
            runner.Exit();
            return 0;
        }
    }
}
