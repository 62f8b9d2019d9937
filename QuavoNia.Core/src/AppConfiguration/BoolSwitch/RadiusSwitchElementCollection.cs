using System.Configuration;

namespace QuavoNia.Core.AppConfiguration.BoolSwitch
{
    /// <summary>
    /// A collection of switches and their enabled state
    /// </summary>
    public class RadiusSwitchElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// The collection type
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType =>
            ConfigurationElementCollectionType.AddRemoveClearMap;

        /// <summary>
        /// Create a new element
        /// </summary>
        /// <returns></returns>
        protected override ConfigurationElement CreateNewElement()
        {
            return new RadiusSwitchElement();
        }

        /// <summary>
        /// Get the key given a configuration element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // Elements are keyed by switch name, which is what name lookup and removal by name
            // use.
            return ((RadiusSwitchElement)element).SwitchName;
        }

        /// <summary>
        /// Name of the xml element
        /// </summary>
        protected override string ElementName => "switch";

        /// <summary>
        /// Index given a numeric subscript
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public new RadiusSwitchElement this[int index]
        {
            // Throws when the index is outside the collection.
            get => (RadiusSwitchElement)BaseGet(index);

            set
            {
                // An existing element at the index is removed first so the new one takes its place
                // instead of shifting the rest.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Index given a name
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public new RadiusSwitchElement this[string Name] => (RadiusSwitchElement)BaseGet(Name);

        /// <summary>
        /// Get element by numeric subscript given an element
        /// </summary>
        /// <param name="switchElement"></param>
        /// <returns></returns>
        public int IndexOf(RadiusSwitchElement switchElement)
        {
            return BaseIndexOf(switchElement);
        }

        /// <summary>
        /// Add a switch to the collection
        /// </summary>
        /// <param name="switchElement"></param>
        public void Add(RadiusSwitchElement switchElement)
        {
            // Adding a switch name already present goes through BaseAdd with throwIfExists false,
            // so the existing entry is replaced instead of an error.
            BaseAdd(switchElement);
        }

        /// <summary>
        /// Add element
        /// </summary>
        /// <param name="element"></param>
        protected override void BaseAdd(ConfigurationElement element)
        {
            // Passing false replaces an element with the same key rather than throwing, so later
            // entries win.
            BaseAdd(element, false);
        }

        /// <summary>
        /// Remove a given element
        /// </summary>
        /// <param name="switchElement"></param>
        public void Remove(RadiusSwitchElement switchElement)
        {
            // Removes only when the element is actually in the collection; removal is then by its
            // switch name.
            if (BaseIndexOf(switchElement) >= 0)
            {
                BaseRemove(switchElement.SwitchName);
            }
        }

        /// <summary>
        /// Remove a given element via a numeric subscript
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        /// <summary>
        /// Remove element using a given name
        /// </summary>
        /// <param name="name"></param>
        public void Remove(string name)
        {
            BaseRemove(name);
        }

        /// <summary>
        /// Remove all elements
        /// </summary>
        public void Clear()
        {
            BaseClear();
        }
    }
}
