/*
 * Holds one command attribute together with the string arguments given to it.
 */
namespace CUDLR
{
    struct QueuedCommand
    {
        public CommandAttribute command;
        public string[] args;
    }
}
