using System;
using System.Configuration;

namespace QuavoNia.Core.AppConfiguration.BoolSwitch
{
    /// <summary>
    /// A set of functions to determine if switches are on or off.
    /// </summary>
    public static class RadiusSwitchFunctions
    {
        /// <summary>
        /// The section is read on every call, so the configuration file must declare a
        /// "radiusConfiguration" section of this type, or the cast or lookup fails.
        /// </summary>
        private static RadiusConfigurationSection RadiusConfigurationSection() =>
            (RadiusConfigurationSection) ConfigurationManager.GetSection("radiusConfiguration");
        
         /// <summary>
        /// Returns true if a given switch is enabled, or false is it is not enabled.  Returns false by default if the switch 
        /// is not present in configuration file.
        /// </summary>
        /// <param name="switchName"></param>
        /// <returns></returns>
        public static bool SwitchEnabled(this string switchName)
        {
            // An unknown switch name returns null from the collection, which is treated as
            // disabled below.
            var switchElement = RadiusConfigurationSection().Switches[switchName];
            return switchElement != null && switchElement.Enabled;
        }

        /// <summary>
        /// If a given switches value is true, execute the given action
        /// </summary>
        /// <param name="switchName"></param>
        /// <param name="action"></param>
        public static void SwitchEnabled(this string switchName, Action action)
        {
            if(switchName.SwitchEnabled()) action();
        }

        /// <summary>
        /// If a given switches value is false, execute the given action.
        /// </summary>
        /// <param name="switchName"></param>
        /// <param name="action"></param>
        public static void SwitchNotEnabled(this string switchName, Action action)
        {
            if (!switchName.SwitchEnabled()) action();
        }

        /// <summary>
        /// If a given switches value is true, execute the given function, else return the default value for the given types
        /// </summary>
        /// <param name="switchName"></param>
        /// <param name="fn"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T SwitchEnabled<T>(this string switchName, Func<T> fn) => switchName.SwitchEnabled() ? fn() : default(T);

        /// <summary>
        /// If a given switch is false, execute the given function which should return type T, else return the default value for the given type.
        /// </summary>
        /// <param name="switchName"></param>
        /// <param name="fn"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T SwitchNotEnabled<T>(this string switchName, Func<T> fn) => 
            switchName.SwitchEnabled() ? default(T) : fn();
    }
}
