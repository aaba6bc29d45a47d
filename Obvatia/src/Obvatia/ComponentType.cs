namespace Obvatia
{
	/// <summary>
    /// Corresponde a CCConstants
    /// This enumeration is used to distinguish the assemblies that ActionBox can use to query
    /// The UnityComponentType enumeration used to distinguish the diferent Unity components, 
    /// this differentiation is necessary in case the Unity component does not have an 
    /// accessor of its own class. 
    /// </summary>
    public enum ComponentType
    {
        /// <summary>
        /// Unity serializes enum fields as integers, so reordering these members changes what saved
        /// data resolves to.
        /// </summary>
        GameObject = 0,
        ScriptComponent,
        UnityComponent,
        CustomComponent
    }
}
