/*
 * Three log levels, where Off is 0 and so the default value.
 */
namespace Levels
{
    internal enum LogLevel2
    {
        Off,
        Info,
        Verbose,
    }
}
