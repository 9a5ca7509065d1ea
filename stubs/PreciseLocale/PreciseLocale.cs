// Stands in for the Precise Locale plugin (PreciseLocale): the device's region from the current culture.
using System;
using System.Globalization;

public static class PreciseLocale
{
    /// <summary>Two-letter region of CultureInfo.CurrentCulture; "US" when the culture names none.</summary>
    public static string GetRegion()
    {
        try
        {
            return new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
        }
        catch (ArgumentException)
        {
            return "US";
        }
    }
}
