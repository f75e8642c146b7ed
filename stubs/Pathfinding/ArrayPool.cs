// Stand-in for Pathfinding.Util.ArrayPool (A* Pathfinding Project): hands out arrays of an exact length.
namespace Pathfinding.Util
{
    public static class ArrayPool<T>
    {
        public static T[] ClaimWithExactLength(int length) { return new T[length]; }
    }
}
