/*
 * Wraps one CustomProperty so a property grid can read and edit it. Name, category, type and the
 * read-only flag are taken from the wrapped object. Values pass through its DisplayValue whatever
 * component object the grid hands in, so the descriptor is tied to that one property and not to
 * any component.
 */
using System;
using System.ComponentModel;

namespace WinGraph
{
    /// <summary>
    /// Shows one CustomProperty to a property grid: its name, category, type and read-only flag,
    /// with the value read and written through DisplayValue.
    /// </summary>
    public class CustomPropertyDescriptor : PropertyDescriptor
    {
        private CustomProperty property;

        /// <summary>
        /// The name handed to the base constructor is read once here, so a later change to
        /// property.Name does not rename the descriptor.
        /// </summary>
        public CustomPropertyDescriptor(ref CustomProperty property, Attribute[] attributes)
            : base(property.Name, attributes)
        {
            this.property = property;
        }

        public override string Category
        {
            get { return property.Category; }
        }

        public override Type ComponentType
        {
            // The grid compares this type with the type of the object it shows, so the descriptor
            // belongs to CustomProperties and not to CustomProperty.
            get { return typeof(CustomProperties); }
        }

        public override bool IsReadOnly
        {
            get { return property.ReadOnly; }
        }

        public override Type PropertyType
        {
            get { return property.Type; }
        }

        public override object GetValue(object component)
        {
            return property.DisplayValue;
        }

        public override void SetValue(object component, object value)
        {
            property.DisplayValue = value;
            // Raises the base ValueChanged event, so handlers added through AddValueChanged, such
            // as the grid, learn of the change after DisplayValue has already been written.
            OnValueChanged(component, EventArgs.Empty);
        }

        public override bool CanResetValue(object component)
        {
            // Returning false keeps the grid's reset command disabled, which is why ResetValue can
            // stay empty.
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            // False tells the grid and designers that the value has no change worth persisting or
            // marking.
            return false;
        }
    }
}
