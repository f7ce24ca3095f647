/*
 * Base of all command parameters: it holds the priority, input file and tag that every command
 * shares, and each subclass fixes the one command type it stands for.
 */
namespace De.Lantavo.GraphicsEngine
{
    public abstract class LantavoGffCommandParameter
    {
        protected LantavoGffCommandParameter(LantavoGffCommandPriority priority, string inputFile, object tag)
        {
            Priority = priority;
            InputFile = inputFile;
            Tag = tag;
        }
        public LantavoGffCommandPriority Priority { get; }
        public string InputFile { get; }
        public object Tag { get; }
        public abstract LantavoGffCommandType CommandType { get; }
    }
}
