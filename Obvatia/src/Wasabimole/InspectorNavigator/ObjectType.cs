/*
 * Serializable enum of eight object categories, from None at 0 through InspectorBreadcrumbs at 7.
 */
using System;

namespace Wasabimole.InspectorNavigator
{
    [Serializable]
    public enum ObjectType
    {
        None = 0,
        Asset = 1,
        Instance = 2,
        Folder = 3,
        Scene = 4,
        ProjectSettings = 5,
        TextAssets = 6,
        InspectorBreadcrumbs = 7
    }
}
