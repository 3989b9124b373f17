// Replacement of CUDLR's Console (commands found by [Command], typed lines, output), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CUDLR
{
    public static class Console
    {
        static List<CommandAttribute> s_Commands;
        static readonly Queue<QueuedCommand> s_Queue = new Queue<QueuedCommand>();
        static readonly StringBuilder s_Output = new StringBuilder();

        // Everything logged so far, a line each.
        public static string Output { get { lock (s_Output) return s_Output.ToString(); } }

        public static void Log(string str) { lock (s_Output) s_Output.Append(str).Append('\n'); }

        static Type[] TypesOf(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            catch (Exception) { return new Type[0]; }
        }

        // Every static method marked [Command] in the loaded assemblies, with its callback set.
        static List<CommandAttribute> FindCommands()
        {
            var commands = new List<CommandAttribute>();
            var flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var method in AppDomain.CurrentDomain.GetAssemblies().SelectMany(TypesOf).SelectMany(t => t.GetMethods(flags)))
            {
                foreach (CommandAttribute command in method.GetCustomAttributes(typeof(CommandAttribute), false))
                {
                    if (method.GetParameters().Length == 0)
                    {
                        var simple = (CommandAttribute.CallbackSimple)Delegate.CreateDelegate(typeof(CommandAttribute.CallbackSimple), method);
                        command.m_callback = args => simple();
                    }
                    else
                    {
                        command.m_callback = (CommandAttribute.Callback)Delegate.CreateDelegate(typeof(CommandAttribute.Callback), method);
                    }
                    commands.Add(command);
                }
            }
            return commands;
        }

        static string[] Words(string line) => (line ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

        // Echoes the line, then runs the longest command whose words start it, with the other words
        // as args; main-thread commands wait for Update.
        public static void Run(string line)
        {
            Log("> " + line);
            var words = Words(line);
            var best = (s_Commands ??= FindCommands())
                .Where(c => Words(c.m_command).Length <= words.Length
                    && Words(c.m_command).Select((w, i) => string.Equals(w, words[i], StringComparison.OrdinalIgnoreCase)).All(x => x))
                .OrderByDescending(c => Words(c.m_command).Length).FirstOrDefault();
            if (best == null)
            {
                Log("Command not found: " + line);
                return;
            }
            var queued = new QueuedCommand { command = best, args = words.Skip(Words(best.m_command).Length).ToArray() };
            if (!best.m_runOnMainThread) Execute(queued);
            else lock (s_Queue) s_Queue.Enqueue(queued);
        }

        // Runs the queued commands; call it on the main thread.
        public static void Update()
        {
            while (true)
            {
                QueuedCommand queued;
                lock (s_Queue)
                {
                    if (s_Queue.Count == 0) return;
                    queued = s_Queue.Dequeue();
                }
                Execute(queued);
            }
        }

        static void Execute(QueuedCommand queued)
        {
            try { queued.command.m_callback(queued.args); }
            catch (Exception e) { Log("Command " + queued.command.m_command + " failed: " + e.GetType().Name + ": " + e.Message); }
        }
    }
}
