/*
 * Defines the "radiusConfiguration" section that RadiusSwitchFunctions reads through
 * ConfigurationManager, exposing its named switches as an add/remove/clear map keyed by switch
 * name.
 */
using System.Configuration;

namespace QuavoNia.Core.AppConfiguration.BoolSwitch
{

    /// <summary>
    /// Switches configuration section handler
    /// </summary>
    public class RadiusConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Switch collection
        /// </summary>
        [ConfigurationProperty("switches", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(RadiusSwitchElementCollection),
            AddItemName = "add",
            ClearItemsName = "clear",
            RemoveItemName = "remove")]
        public RadiusSwitchElementCollection Switches
        {
            // The base indexer returns object, so the stored collection is cast back to its
            // element collection type.
            get => (RadiusSwitchElementCollection)base["switches"];
            set => base["switches"] = value;
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public RadiusConfigurationSection()
        {
            // Before any configuration is read, the constructor adds one new RadiusSwitchElement
            // whose name and state are unset.
            Switches.Add(new RadiusSwitchElement());
        }
    }
}
