namespace BriteZo.iOS
{
    /// <summary>
    /// Keeps one fast accessor per reflection key.
    /// </summary>
    public interface IFastReflectionCache<TKey, TValue>
    {
        TValue Get(TKey key);
    }
}
