/*
 * Marks a method as a console command, pairing command text with help text and a main-thread flag
 * that defaults to true; the constructor leaves m_callback unset.
 */
using System;

namespace CUDLR {

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute {

		public string m_command;
		public string m_help;

		public bool m_runOnMainThread;

		public Callback m_callback;

        public delegate void Callback(string[] args);
        public delegate void CallbackSimple();

        public CommandAttribute(string cmd, string help, bool runOnMainThread = true) {
            m_command = cmd;
			m_help = help;
			m_runOnMainThread = runOnMainThread;
        }
    }
}
