/*
 * Indexed two-dimensional access with per-dimension lengths, matching the shape of T[,].
 */
namespace XL.Core.Interfaces
{
    public interface IMatrix<T>
    {
        T this[int i, int j] { get; set; } //T[,]
        int GetLength(int dimension);
    }
}
