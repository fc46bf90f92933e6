namespace XL.Core.Interfaces
{
    public interface IMatrix<T>
    {
        /// <summary>
        /// Indexer is read-only; i and j follow the order of GetLength dimensions.
        /// </summary>
        T this[int i, int j] { get; }

        int GetLength(int dimension);
    }
}
