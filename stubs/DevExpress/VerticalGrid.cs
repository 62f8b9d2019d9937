// Stand-in for DevExpress (XtraVerticalGrid): a property grid and a label with the selected property's description.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraVerticalGrid
{
    /// <summary>Hosts a WinForms PropertyGrid that edits SelectedObject.</summary>
    public class PropertyGridControl : Control, ISupportInitialize
    {
        private object _selectedObject;
        private bool _autoGenerateRows;

        public PropertyGridControl()
        {
            Grid = new PropertyGrid { Dock = DockStyle.Fill, HelpVisible = false };
            Controls.Add(Grid);
        }

        internal PropertyGrid Grid { get; }

        /// <summary>Rows come only from the object's properties, so without this no rows are shown.</summary>
        public bool AutoGenerateRows
        {
            get => _autoGenerateRows;
            set
            {
                _autoGenerateRows = value;
                Grid.SelectedObject = value ? _selectedObject : null;
            }
        }

        public object SelectedObject
        {
            get => _selectedObject;
            set
            {
                _selectedObject = value;
                if (value != null) ExpandNestedObjects(value.GetType(), new System.Collections.Generic.HashSet<System.Type>());
                Grid.SelectedObject = _autoGenerateRows ? value : null;
            }
        }

        /// <summary>Generated rows show the properties of nested objects as child rows.</summary>
        private static void ExpandNestedObjects(System.Type type, System.Collections.Generic.HashSet<System.Type> seen)
        {
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(type))
            {
                var propertyType = property.PropertyType;
                if (propertyType == typeof(string) || !propertyType.IsClass || typeof(System.Collections.IEnumerable).IsAssignableFrom(propertyType) || !seen.Add(propertyType)) continue;
                TypeDescriptor.AddAttributes(propertyType, new TypeConverterAttribute(typeof(NestedObjectConverter)));
                ExpandNestedObjects(propertyType, seen);
            }
        }

        /// <summary>Expandable in the grid, which asks with a context; asked without one (as JSON
        /// serializers do) it converts to nothing, so the type is still written as an object.</summary>
        private class NestedObjectConverter : ExpandableObjectConverter
        {
            public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType) =>
                context != null && base.CanConvertTo(context, destinationType);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>Shows the name and description of the property selected in PropertyGrid.</summary>
    public class PropertyDescriptionControl : Label
    {
        private PropertyGridControl _propertyGrid;

        public PropertyGridControl PropertyGrid
        {
            get => _propertyGrid;
            set
            {
                if (_propertyGrid != null) _propertyGrid.Grid.SelectedGridItemChanged -= ShowDescription;
                _propertyGrid = value;
                if (value != null) value.Grid.SelectedGridItemChanged += ShowDescription;
                ShowItem(value?.Grid.SelectedGridItem);
            }
        }

        private void ShowDescription(object sender, SelectedGridItemChangedEventArgs e) => ShowItem(e.NewSelection);

        private void ShowItem(GridItem item) =>
            Text = item?.PropertyDescriptor == null ? "" : item.Label + "\n" + item.PropertyDescriptor.Description;
    }
}
