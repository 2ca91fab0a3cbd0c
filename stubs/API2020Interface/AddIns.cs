// Stand-in for the host program's Tech2020.AddIns API: only the members the add-in calls.
namespace Tech2020.AddIns
{
    using API2020Interface;

    public enum AddInRegisterStatus { REGISTERED_ACTIVE }

    /// <summary>Base of an add-in; the host calls Register when it loads it and Unregister when it unloads it.</summary>
    public abstract class IMAddIn
    {
        public abstract AddInRegisterStatus Register(IMHandlerAddIn handler);
        public abstract void Unregister();
    }

    /// <summary>What the host hands an add-in on Register.</summary>
    public class IMHandlerAddIn
    {
        public IMHandlerAddIn(IMApp app) { App = app; }
        public IMApp App { get; private set; }
    }
}
