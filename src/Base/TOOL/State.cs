namespace Base.TOOL
{
    /// <summary>
    /// One state of a StateMachine&lt;T&gt;; T is the machine's owner, passed to every call.
    /// </summary>
    public class State<T>
    {
        public virtual void Enter(T root)
        {
        }

        public virtual void Execute(T root)
        {
        }

        public virtual void Exit(T root)
        {
        }
    }
}
