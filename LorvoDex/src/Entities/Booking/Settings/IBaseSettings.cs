using System.Collections.Generic;

namespace LorvoDex.Entities.Booking.Settings
{
    public interface IBaseSettings
    {
        #region Public Functions

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        string GetValue(string name);

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="category">The string category.</param>
        /// <returns></returns>
        string GetValue(string name, string category);

        /// <summary>
        /// Gets the value. Returns the default value if item is 
        /// not found
        /// </summary>
        /// <param name="name"></param>
        /// <param name="category"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        string GetValue(string name, string category, string defaultValue);

        /// <summary>
        /// Determines whether the specified property has value. False
        /// if the internal list is empty.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        ///   <c>true</c> if the specified name has value; otherwise, <c>false</c>.
        /// </returns>
        bool HasValue(string name);

        /// <summary>
        /// Determines whether the specified property has value. False
        /// if the internal list is empty.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="category">The category.</param>
        /// <returns>
        ///   <c>true</c> if the specified name has value; otherwise, <c>false</c>.
        /// </returns>
        bool HasValue(string name, string category);

        Dictionary<string, SmartSettings> InternalSettings { get; }

        /// <summary>
        /// Parses the XML.
        /// </summary>
        /// <param name="infoXml">The info XML.</param>
        /// <returns></returns>
        IBaseSettings ParseXml(string infoXml);

        /// <summary>
        /// Removes the value.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="category">The category.</param>
        void RemoveValue(string name, string category);

        /// <summary>
        /// Sets all settings flag to the default value.
        /// </summary>
        void SetAllDefault();
              
        /// <summary>
        /// Sets a custom setting value.
        /// </summary>
        /// <param name="smartSettings">The Smart Settings.</param>
        /// <returns></returns>
        void SetValue(SmartSettings smartSettings);        

        /// <summary>
        /// Sets a default setting value.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="newValue">The new value.</param>
        /// <returns></returns>
        void SetValue(string name, string newValue);        

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="category">The string category.</param>
        void SetValue(string name, string newValue, string category);        

        /// <summary>
        /// Sets the value if not default.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="defaultValue">The default value.</param>
        void SetValueIfNotDefault(string name, string newValue, string defaultValue);

        string ToString();

        /// <summary>
        /// Converts the specified SDMS_SETTING elements to XDocument.
        /// </summary>
        /// <returns></returns>
        string ToXmlString();

        #endregion        
    }
}
