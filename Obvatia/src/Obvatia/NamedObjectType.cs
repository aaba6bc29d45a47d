using System;

namespace Obvatia
{
	/// <summary>
    /// Corresponde a CCConstants
    /// Distinguishes the different types of objects that exist
    /// </summary>
    public enum NamedObjectType {
        /// <summary>
        /// Starts at 0, so an unset field reads as GameObject.
        /// </summary>
        GameObject = 0,
        EventInfo,
        Action
    }
}
