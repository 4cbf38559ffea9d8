/*
 * Stand-in for Akavache, which no registry here serves: only the application name that App sets,
 * kept as a plain static string.
 */
namespace Akavache
{
    public static class BlobCache
    {
        public static string ApplicationName { get; set; }
    }
}
