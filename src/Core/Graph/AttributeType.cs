namespace Evderen.PExplorer.Core.Graph
{
    /// <summary>
    /// Describes a method for calculating the value of an attribute.
    /// </summary>
    public class AttributeType
    {
        private readonly string name;
        private readonly string dataType;
        private readonly bool canEdit;
        private readonly bool canRemove;

        /// <summary>
        /// Gets name of the attribute.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get { return name; } }

        /// <summary>
        /// Gets the type of the data. For common types string.Empty is returned, but specific types may return URI or any other unambiguous type description 
        /// </summary>
        /// <value>The type of the data.</value>
        public string DataType { get { return dataType; } } 

        /// <summary>
        /// Gets a value indicating whether the value of this attribute can be edited from UI.
        /// </summary>
        /// <value><c>true</c> if can edit; otherwise, <c>false</c>.</value>
        public bool CanEdit
        {
            get { return canEdit; }
        }

        /// <summary>
        /// Gets a value indicating whether the value of this attribute can be changed by the user.
        /// </summary>
        /// <value><c>true</c> if can remove; otherwise, <c>false</c>.</value>
        public bool CanRemove
        {
            get { return canRemove; }
        }
        
        private readonly bool isVisibleInUI;

        public bool IsVisibleInUI
        {
            get
            {
                return isVisibleInUI;
            }
        }

        internal AttributeType(string name, string dataType, bool canEdit, bool canRemove) : this(name, dataType, canEdit, canRemove, false)
        { 
        }

        internal AttributeType (string name, string dataType) : this(name, dataType, false, false, false)
        {
        }

        internal AttributeType(string name, string dataType, bool canEdit, bool canRemove, bool isVisible)
        {
            this.name = name;
            this.dataType = dataType;
            this.canEdit = canEdit;
            this.canRemove = canRemove;
            this.isVisibleInUI = isVisible;
        }

        public static AttributeType ForName (string typeName)
        {
            return null;
        }


        public override string ToString ()
        {
            return name;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj == this)
                return true;
            AttributeType other = obj as AttributeType;
            if (other == null)
                return false;
            return other.canEdit == canEdit &&
                   other.canRemove == canRemove &&
                   other.dataType.Equals(dataType) &&
                   other.name.Equals(name) &&
                   other.isVisibleInUI == isVisibleInUI;
        }

        public override int GetHashCode ()
        {
            return name.GetHashCode();
        }
    }

    /// <summary>
    /// Value of an attribute.
    /// </summary>
    public struct AttributeValue
    {
        public readonly object Value;
        public readonly AttributeType Type;
        [System.Diagnostics.DebuggerStepThrough]
        public AttributeValue(AttributeType type, object value)
        {
            this.Value = value;
            this.Type = type;
        }

        public override string ToString()
        {
            return string.Format("{0}->{1}", Type, Value);
        }

        public static AttributeValue Empty = new AttributeValue();

        private bool Equals(AttributeValue attributeValue)
        {
            return object.Equals(Value, attributeValue.Value) && object.Equals(Type, attributeValue.Type);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is AttributeValue))
                return false;
            var other = (AttributeValue)obj;
            if (other.Value == Empty.Value && Value == Empty.Value)
                return true;
            return Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (Value != null ? Value.GetHashCode() : 0) + 29 * (Type != null ? Type.GetHashCode() : 0);
            }
        }
    }
}
