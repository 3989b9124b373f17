// The project's own helper for change-tracking setters, written from its callers (global, as Trackorbit calls it unqualified).
using System.Collections.Generic;

public static class Assigns
{
    /// <summary>
    /// Assigns value to field; true only when it changed.
    /// </summary>
    public static bool Struct<T>(ref T field, T value)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }
        field = value;
        return true;
    }
}
