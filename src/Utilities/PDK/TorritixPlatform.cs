using System;
using System.Text.RegularExpressions;

namespace Utilities.PDK
{
    /// <summary>
    /// What a system's model name tells about it.
    /// </summary>
    public static class TorritixPlatform
    {
        /// <summary>
        /// The form factor named by a model name: by a word of it (rack, tower, desktop, ...) or by the
        /// letter before the model number (R rack, T tower, M blade); Unknown when it tells nothing.
        /// </summary>
        public static eSystemType GetSystemTypeFromSystemName(string strSystemName)
        {
            string strName = (strSystemName ?? "").Trim().ToLowerInvariant();
            foreach (eSystemType systemType in Enum.GetValues(typeof(eSystemType)))
            {
                if (systemType != eSystemType.Unknown && strName.Contains(systemType.ToString().ToLowerInvariant()))
                {
                    return systemType;
                }
            }

            switch (Regex.Match(strName, @"^([rtm])\d+").Groups[1].Value)
            {
                case "r":
                    return eSystemType.Rack;
                case "t":
                    return eSystemType.Tower;
                case "m":
                    return eSystemType.Blade;
                default:
                    return eSystemType.Unknown;
            }
        }
    }
}
