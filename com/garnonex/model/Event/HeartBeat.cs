/*
 * A health event with no fields beyond AbsHealthEvent, tagged with its Java class name.
 */
namespace com.garnonex.model.Event
{
    public class HeartBeat : AbsHealthEvent
    {

        protected override string getJavaTagName()
        {
            return "com.garnonex.model.event.HeartBeat";
        }

    }
}
