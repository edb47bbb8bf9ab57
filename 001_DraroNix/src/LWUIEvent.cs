/*
 * Defines an event type that carries no data; its constructor does nothing.
 */
namespace DraroNix
{
    public class LWUIEvent
    {
        public LWUIEvent()
        {
        }
    }
}
