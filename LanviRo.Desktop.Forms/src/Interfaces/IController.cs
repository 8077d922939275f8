namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// A controller that can be started and stopped; ControllerManager stops every registered one
    /// at exit.
    /// </summary>
    public interface IController
    {
        void Start();

        void Stop();
    }
}
