using UnityEngine;

/// <summary>
/// Handlers that take one GameObject, as CompilerGenerated's adapters call them.
/// </summary>
public delegate void GameObjectAction(GameObject obj);

public delegate void GameObjectCallback(GameObject obj);
