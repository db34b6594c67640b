/*
 * Contract of three parameterless calls, start, stop and update, that a system provides.
 */
namespace LOGIC
{
    public interface ISystem
    {
        void start();
        void stop();
        void update();
    }
}
