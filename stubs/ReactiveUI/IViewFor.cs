/*
 * Stand-in for ReactiveUI 6's IViewFor: a view that shows a view model.
 */
namespace ReactiveUI
{
    public interface IViewFor
    {
        object ViewModel { get; set; }
    }

    public interface IViewFor<T> : IViewFor where T : class
    {
        new T ViewModel { get; set; }
    }
}
