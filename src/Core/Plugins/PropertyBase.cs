/*
 * Holds a typed property value with a name, an owner, a scope and a read-only flag, and passes
 * untyped writes through the owner before raising ValueChanged.
 */
namespace Evderen.PExplorer.Core.Plugins {
  public abstract class PropertyBase<T> : Property {
    protected IPropertyProvider owner;
    protected bool readOnly;
    protected readonly string name;
    protected PropertyScope scope;
    protected T _value;

    public PropertyBase(string name, IPropertyProvider owner, bool readOnly, PropertyScope scope) {
      this.name = name;
      this.owner = owner;
      this.readOnly = readOnly;
      this.scope = scope;
    }

    public virtual string Name {
      get { return name; }
    }

    public virtual bool IsReadOnly {
      get { return readOnly; }
    }

    public virtual IPropertyProvider Owner {
      get { return owner; }
    }

    public virtual PropertyScope Scope {
      get { return scope; }
      set { scope = value; }
    }

    public virtual T ValueTyped {
      get { return _value; }
      set { _value = value; }
    }

    public virtual object GetValue() {
      return ValueTyped;
    }

    /// <summary>
    /// A read-only property refuses every write. A write from the owner itself is applied directly,
    /// while any other sender needs approval from the owner's PropertyValueChangeQueried. The new
    /// value is cast to T, and ValueChanged fires with the value read before the change, only when
    /// the write succeeds.
    /// </summary>
    public virtual bool SetValue(object sender, object newValue) {
      if (IsReadOnly)
      {
        return false;
      }

      object oldValue = GetValue();
      if (sender.Equals(Owner) || Owner.PropertyValueChangeQueried(this, newValue)) {
        ValueTyped = (T) newValue;
        OnValueChanged(oldValue, newValue);
        return true;
      }
      return false;
    }

    protected void OnValueChanged(object oldValue, object newValue) {
      if (ValueChanged != null) {
        ValueChanged(this, oldValue, newValue);
      }
    }

    public event PropertyValueChangedDeleg ValueChanged;
  }
}
