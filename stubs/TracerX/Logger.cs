// Stand-in for the TracerX logging library, which no package registry here serves.
// It holds only the member the program calls; nothing logs through it yet.
namespace TracerX
{
    public class Logger
    {
        public static Logger GetLogger(string name)
        {
            return new Logger();
        }
    }
}
