using System.Configuration;

namespace QuavoNia.Core.AppConfiguration.BoolSwitch
{
    /// <summary>
    /// A configuration element holding a named switch and its enabled state
    /// </summary>
    public class RadiusSwitchElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the switch
        /// </summary>
        [ConfigurationProperty("switchName", IsRequired = true, IsKey = true)]
        public string SwitchName
        {
            // The switch name is the collection key, so two switches with the same name cannot
            // both be present.
            get => (string) this["switchName"];
            set => this["switchName"] = value;
        }

        /// <summary>
        /// Whether the switch is enabled
        /// </summary>
        [ConfigurationProperty("enabled", IsRequired = true)]
        public bool Enabled
        {
            // Enabled is required, so a switch entry in the file without it fails when the section
            // is read.
            get => (bool) this["enabled"];
            set => this["enabled"] = value;
        }
    }
}
