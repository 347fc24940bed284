/*
 * Creates the game system from its prefab on the first holder's Awake.
 */
using UnityEngine;

public class GameSystemHolder : MonoBehaviour {
    [SerializeField]
    private GameObject m_gameSystemPrefab;
    /// <summary>
    /// Shared by all holders, so later holders' Awake calls create nothing.
    /// </summary>
    private static bool s_createdSystem;

    private void Awake() {

        if (!s_createdSystem) {
            Instantiate(m_gameSystemPrefab);
            s_createdSystem = true;
        }
    }

}
