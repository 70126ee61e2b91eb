/*
 * A list of CustomProperty entries that describes itself to the ComponentModel type system, so a
 * property grid bound to it shows each visible entry as a property. Most descriptor methods
 * delegate to TypeDescriptor with noCustomTypeDesc set to true. That returns the class's own
 * reflected metadata instead of calling back into this implementation. GetProperties with an
 * attribute filter is where the entries become descriptors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections;

namespace WinGraph
{
    #region CustomProperties
    public class CustomProperties : CollectionBase, ICustomTypeDescriptor
    {
        #region CustomProperties methods
        public void Add(CustomProperty Value)
        {
            this.List.Add(Value);
        }

        public void Remove(string Name)
        {
            foreach (CustomProperty prop in this.List)
            {
                if (prop.Name == Name)
                {
                    // Only the first entry with the given name is removed. Returning at once
                    // avoids continuing to enumerate a list that has just changed.
                    this.List.Remove(prop);
                    return;
                }
            }
        }

        public CustomProperty GetProperty(string name)
        {
            foreach (CustomProperty prop in this.List)
            {
                if (prop.Name == name)
                {
                    return prop;
                }
            }

            // Returns null when no entry has that name.
            return null;
        }

        public CustomProperty this[int index]
        {
            get
            {
                return (CustomProperty)this.List[index];
            }
            set
            {
                this.List[index] = value;
            }

        }
        #endregion //CustomProperties methods
        #region ICustomTypeDescriptor interface implementation

        public String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public String GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            System.Collections.Generic.List<PropertyDescriptor> props = new System.Collections.Generic.List<PropertyDescriptor>();

            for (int i = 0; i < this.Count; i++)
            {
                CustomProperty prop = this[i];
                
                if( prop.Visible)
                {
                    // Hidden entries get no descriptor, and the attribute filter is passed on to
                    // each CustomPropertyDescriptor.
                    props.Add(new CustomPropertyDescriptor(ref prop, attributes)); 
                }
            }

            return new PropertyDescriptorCollection(props.ToArray());
        }

        public PropertyDescriptorCollection GetProperties()
        {
            // Without a filter, the class's reflected properties are returned, not the entries.
            return TypeDescriptor.GetProperties(this, true);
        }

        public Object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The collection itself is the owner on which the entry descriptors act.
            return this;
        }
        #endregion //ICustomTypeDescriptor interface implementation

    }
    #endregion //CustomProperties

}
