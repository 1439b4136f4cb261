namespace BriteZo.iOS
{
    /// <summary>
    /// Creates the fast accessor for one reflection key.
    /// </summary>
    public interface IFastReflectionFactory<TKey, TValue>
    {
        TValue? Create(TKey key);
    }
}
