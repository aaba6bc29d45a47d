namespace Obvatia
{
	/// <summary>
    /// Corresponde a CCConstants
    /// Component source / Unity compoment type /
    /// for all components in Unity this enumeration must be added as one of its children
    /// </summary>
    public enum UnityComponentType
    {
        /// <summary>
        /// AudioSource through Renderer share their numbers with UnityBehaviourType, 0 to 10; the
        /// two enums differ from index 11 on.
        /// </summary>
        AudioSource = 0,
        Animation,
        Camera,
        Collider,
        ConstantForce,
        GuiText,
        GuiTexture,
        Light,
        NetworkView,
        ParticleEmitter,
        Renderer,
        Rigidbody,
        HingeJoint,
        ParticleSystem
    }
}
