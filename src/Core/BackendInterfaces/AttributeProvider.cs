using System.Collections.Generic;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using System;

namespace Evderen.PExplorer.Core.BackendInterfaces
{

    /// <summary>
    /// This provider gives information about Artifact attributes.
    /// </summary>
    public interface AttributeProvider
    {
        /// <summary>
        /// Provides a list of all allowed attributes.
        /// The user will be able to add attributes from that list to the element.
        /// </summary>
        AttributeType[] GetAttributes();

        /// <summary>
        /// Gets attribute value from element bu displayd name of the attribute
        /// </summary>
        /// <param name="item">element</param>
        /// <param name="attributeType">attribbute type - internal name</param>
        object GetAttributeValue(Element item, AttributeType attributeType);

        /// <summary>
        /// Set new value for attribute. Be careful with the type of the new value,
        /// because mistakes will lead to exeptions. Set value doesn't change informations on the item,
        /// only after executing method Save, object will call method Rename.
        /// </summary>
        /// <param name="item">element</param>
        /// <param name="attributeType">attrbute name</param>
        /// <param name="value">new value</param>
        void SetAttributeValue(Element item, AttributeType attributeType, object value);

        /// <summary>
        /// Gets all attributes from current element. Attributes görs as a string, e.g. String,
        /// DateTime etc.
        /// </summary>
        /// <param name="item">element</param>
        /// <returns>List with attributes as a string.</returns>
        List<AttributeValue> GetAttributes(Element item);


        /// <summary>
        /// Determines if current attribute was readonly.
        /// Readonly attributes are only informative and they can't be changed.
        /// </summary>
        /// <param name="item">element that has the attribute</param>
        /// <param name="attributeType">internal name of the attribute</param>
        /// <returns>true if readonly</returns>
        bool IsReadOnly(Element item, AttributeType attributeType);

        /// <summary>
        /// Optional backend method. Can return values for a dialog combo box for ReadOnly fields.
        /// </summary>
        object[] GetAttributeTypeValues(AttributeType attr);
    }
}
