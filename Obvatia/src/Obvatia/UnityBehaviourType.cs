namespace Obvatia
{
    /// <summary>
    /// En este enum nose añaden los componentes limitados, es decir dos componentes que implementan 
    /// un interfaz pero que no heredan de el (terrain data). Este caso se aborda añadiendo el componente 
    /// correspondiente a la clase UnityComponentType. (Es una solucion en espera de una evolucion de Unity)
    /// </summary>
    public enum UnityBehaviourType
    {
        /// <summary>
        /// Order matches UnityComponentType up to Renderer; the twelfth member here is
        /// RigidbodyKinematic, while UnityComponentType has Rigidbody.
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
        RigidbodyKinematic
    }
}
