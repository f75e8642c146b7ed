namespace GameCore
{
    // Reports the managed heap size and the part of it in use.
    public interface IGCTools
    {
        long get_heap_size();
        long get_used_size();
    }
}
