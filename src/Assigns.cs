using System.Collections.Generic;

/// <summary>
/// Helpers for change-tracking setters.
/// </summary>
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
