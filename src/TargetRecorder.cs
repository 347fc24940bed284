using UnityEngine;
using System.IO;

// Need this so that Awake() etc can be called in editor
[ExecuteInEditMode]
public class TargetRecorder : MonoBehaviour
{
    #region Exposed Variables
    /// <summary>
    /// Selects which saved round file is written; limited to 0..9 to match the ten-slot round
    /// array.
    /// </summary>
    [SerializeField, Range(0, 9)]
    private int m_roundIndex;

    [SerializeField, Tooltip("Amount of time (secs) to wait until recording should start")]
    private float m_waitTimeBeforeRecord;


    [Header("Setup Data"), Space(10)]
    [SerializeField]
    private CoordinateData m_coordinateData;
    [SerializeField]
    private ExtraData m_extraData;
    [SerializeField] 
    private TargetData[] m_targetData;
    [SerializeField]
    private Gameplay m_gameplay;

    [System.Serializable]
    public struct CoordinateData
    {
        public int m_xGridSize; // How many rows in the xy grid?
        public int m_yGridSize; // How many columns in the xy grid?
        public float m_xScale;  // All targets are multiplied by this amount
        public float m_yScale;
        public float m_xOffset; // Amount that all targets are moved by (used to centre all targets)
        public float m_yOffset;

        public CoordinateData(int xGridSize, int yGridSize, float xScale, float yScale, float xOffset, float yOffset)
        {
            m_xGridSize = xGridSize;
            m_yGridSize = yGridSize;
            m_xScale = xScale;
            m_yScale = yScale;
            m_xOffset = xOffset;
            m_yOffset = yOffset;
        }
    }

    [System.Serializable]
    public struct TargetData
    {
        public int m_xCoord;
        public int m_yCoord;
        public GameObject m_prefab;

        public float m_waitTime;
        public float m_showTime;

        public TargetData(int xCoord, int yCoord, ref GameObject prefab, float waitTime, float showTime)
        {
            m_xCoord = xCoord;
            m_yCoord = yCoord;
            m_prefab = prefab;
            m_waitTime = waitTime;
            m_showTime = showTime;
        }
    }

    [System.Serializable]
    public struct ExtraData
    {
        public PerformanceRecorder.TrackingType m_trackingType;
        public bool m_enableFiring;

        public ExtraData(PerformanceRecorder.TrackingType trackingType, bool enableFiring)
        {
            m_trackingType = trackingType;
            m_enableFiring = enableFiring;
        }
    }
    #endregion

    private int m_currentRoundIndex;

    public float GetWaitTimeBeforeRecord()
    {
        return m_waitTimeBeforeRecord;
    }

    public Gameplay GetGameplayInstance()
    {
        return m_gameplay;
    }

    public void SaveData(ModeSetupTool.ModeType currentMode)
    {
        // Save data in format so that it can be shown in editor
        StoreGameplayData(m_currentRoundIndex);

        // Setup the mode parameters
        ModeSetupTool.SetupData setupData = ModeSetupTool.Instance.GetSetupData(currentMode);

        // Save, as a json string
        string saveData = JsonUtility.ToJson(m_gameplayData[m_currentRoundIndex], true);
        // The file name uses m_roundIndex, while the stored data came from m_currentRoundIndex, so
        // the two indices are independent here.
        StreamWriter streamWriter = File.CreateText(Application.dataPath + "/TargetData/" + setupData.m_dataPrefix + "-TargetData-" + m_roundIndex + ".json");
        streamWriter.Write(saveData);
        // File.CreateText overwrites any existing file for this prefix and round.
        streamWriter.Close();
    }

    private void StoreGameplayData(int roundIndex)
    {
        // Save current information into the gameplaydata case
        m_gameplayData[roundIndex].m_coordinateData = m_coordinateData;
        m_gameplayData[roundIndex].m_targetData = m_targetData;
        m_gameplayData[roundIndex].m_extraData = m_extraData;

        // Store prefab IDs in new way so they can be viewed in Editor and read in
        m_gameplayData[roundIndex].m_prefabIDData = new string[m_targetData.Length];
        // Unset prefabs leave a null entry at the same index, keeping names aligned with
        // m_targetData positions.
        for(int i = 0; i < m_targetData.Length; ++i)
        {
            // Make sure prefab is actually set so we don't have "null" sitting in our list
            if(m_targetData[i].m_prefab != null)
            {
                // Only the prefab name is kept, so loading needs a prefab of that name under a
                // Resources/Targets folder.
                m_gameplayData[roundIndex].m_prefabIDData[i] = m_targetData[i].m_prefab.name;
            }
        }
    }

    public bool LoadData(ModeSetupTool.ModeType currentMode, int roundIndex, out GameplayData newGameplayData)
    {
        newGameplayData = new GameplayData();
        ModeSetupTool.SetupData setupData = ModeSetupTool.Instance.GetSetupData(currentMode);

        // Check if file exists
        string fullPath = Application.dataPath + "/TargetData/" + setupData.m_dataPrefix + "-TargetData-" + roundIndex + ".json";
        // A missing file returns false and leaves newGameplayData as a default struct with null
        // arrays.
        if (File.Exists(fullPath))
        {
            string fileData = File.ReadAllText(fullPath);
            // JsonUtility cannot rebuild GameObject references from text, so prefabs are restored
            // from m_prefabIDData below.
            newGameplayData = JsonUtility.FromJson<GameplayData>(fileData);

            // Now reassign the prefabs based on the string
            for(int i = 0; i < newGameplayData.m_targetData.Length; ++i)
            {
                // Relies on m_prefabIDData having at least as many entries as m_targetData, as
                // written by StoreGameplayData.
                string nameToLoad = "Targets/" + newGameplayData.m_prefabIDData[i];

                // Resources.Load returns null when no matching prefab exists, so that target ends
                // up without a prefab.
                newGameplayData.m_targetData[i].m_prefab = (GameObject)Resources.Load(nameToLoad, typeof(GameObject));
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Round snapshot serialised to JSON; field names become the JSON keys, so renaming them breaks
    /// older files.
    /// </summary>
    public struct GameplayData
    {
        public CoordinateData m_coordinateData;
        public TargetData[] m_targetData;
        public ExtraData m_extraData;

        // Not visible in editor but this is used to save as JSON
        public string[] m_prefabIDData; // Need this for Saving and Loading
    }

    // Data of all rounds
    GameplayData[] m_gameplayData = new GameplayData[10];
}
