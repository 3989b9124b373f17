// Replacement of CUDLR's Console (commands found by [Command], typed lines, output), written from this project's callers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CUDLR
{
    public static class Console
    {
        static List<CommandAttribute> s_Commands;
        static readonly ConcurrentQueue<QueuedCommand> s_Queue = new ConcurrentQueue<QueuedCommand>();
        static readonly StringBuilder s_Output = new StringBuilder();

        // Everything logged so far, a line each.
        public static string Output { get { lock (s_Output) return s_Output.ToString(); } }

        public static void Log(string str) { lock (s_Output) s_Output.Append(str).Append('\n'); }

        // Every static method of this assembly marked [Command], with its callback set (as CUDLR does).
        static List<CommandAttribute> FindCommands() => typeof(Console).Assembly.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .SelectMany(m => m.GetCustomAttributes<CommandAttribute>().Select(command =>
            {
                command.m_callback = args => m.Invoke(null, m.GetParameters().Length > 0 ? new object[] { args } : null);
                return command;
            })).ToList();

        static string[] Words(string line) => (line ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

        // Echoes the line, then runs the longest command whose words start it, with the other words
        // as args; main-thread commands wait for Update.
        public static void Run(string line)
        {
            Log("> " + line);
            var words = Words(line);
            var best = (s_Commands ??= FindCommands()).Select(c => (c, n: Words(c.m_command).Length))
                .Where(x => Words(x.c.m_command).SequenceEqual(words.Take(x.n), StringComparer.OrdinalIgnoreCase))
                .OrderByDescending(x => x.n).FirstOrDefault();
            var queued = new QueuedCommand { command = best.c, args = words.Skip(best.n).ToArray() };
            if (best.c == null)
                Log("Command not found: " + line);
            else if (best.c.m_runOnMainThread)
                s_Queue.Enqueue(queued);
            else
                Execute(queued);
        }

        // Runs the queued commands; call it on the main thread.
        public static void Update()
        {
            while (s_Queue.TryDequeue(out var queued))
                Execute(queued);
        }

        static void Execute(QueuedCommand queued)
        {
            try { queued.command.m_callback(queued.args); }
            catch (Exception e)
            {
                e = (e as TargetInvocationException)?.InnerException ?? e;
                Log("Command " + queued.command.m_command + " failed: " + e.GetType().Name + ": " + e.Message);
            }
        }
    }
}
