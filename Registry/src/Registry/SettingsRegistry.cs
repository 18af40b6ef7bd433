/*
 * Each setter stores one string value in the entries table under a fixed key that
 * StringTable.DecodeString computes at call time, adding it through RegistryHelpers.AddEntry.
 * Because AddEntry uses Hashtable.Add, a given setter succeeds at most once per instance: a
 * repeated call finds its key present and throws ArgumentException. GetEntries returns the live
 * table, so its readers see later additions.
 */
using System.Collections;

#pragma warning disable CS1591

namespace Registry
{
    internal sealed partial class SettingsRegistry
    {
        /// <summary>
        /// The same table the setters fill, so callers can read or change entries directly.
        /// </summary>
        public Hashtable GetEntries() => entries;
        /// <summary>
        /// The key is computed on every call; a null value is stored as is, since Hashtable accepts
        /// null values.
        /// </summary>
        public void SetFirstEntry(string value) => RegistryHelpers.AddEntry(entries, StringTable.DecodeString(typeof(SettingsRegistry), 643510076, 6), value, '\u03F6', 1014);
        public void SetSecondEntry(string value) => RegistryHelpers.AddEntry(entries, StringTable.DecodeString(typeof(Program), 643510051, 0), value, '\u031A', 794);
        public void SetThirdEntry(string value) => RegistryHelpers.AddEntry(entries, StringTable.DecodeString(typeof(MessageCatalog), 643509966, 6), value, '\u00A4', 164);
        public void SetFourthEntry(string value) => RegistryHelpers.AddEntry(entries, StringTable.DecodeString(typeof(SettingsRegistry), 643510003, 1), value, '\u030C', 780);
        public void SetFifthEntry(string value) => RegistryHelpers.AddEntry(entries, StringTable.DecodeString(typeof(SettingsRegistry), 643509990, 3), value, '\u014A', 330);
        public void SetSixthEntry(string value) => RegistryHelpers.AddEntry(entries, StringTable.DecodeString(typeof(StringTable), 643509914, 7), value, '\u02E7', 743);
        public void SetSeventhEntry(string value) => RegistryHelpers.AddEntry(entries, StringTable.DecodeString(typeof(SettingsRegistry), 643509890, 5), value, '.', 46);
        public void SetEighthEntry(string value) => RegistryHelpers.AddEntry(entries, StringTable.DecodeString(typeof(SettingsRegistry), 643509924, 0), value, '\u0398', 920);
    }
}
#pragma warning restore CS1591
