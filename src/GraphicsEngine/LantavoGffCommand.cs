/*
 * Wraps one parameter as a queued command, and reads its type from that parameter each time it is
 * asked, so a null parameter fails only when CommandType is read.
 */
namespace De.Lantavo.GraphicsEngine
{
    public class LantavoGffCommand
    {
        public LantavoGffCommand(LantavoGffCommandParameter commandParameter)
        {
            CommandParameter = commandParameter;
        }
        public LantavoGffCommandParameter CommandParameter { get; }
        public LantavoGffCommandType CommandType
        {
            get { return CommandParameter.CommandType; }
        }
    }
}
