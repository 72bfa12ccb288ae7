namespace QuaveNex.Core.ModelEditActions
{
    /// <summary>
    /// Marks the classes that edit the core model.
    /// </summary>
    public interface IModelEditAction
    {
    }
}
