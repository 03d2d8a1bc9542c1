/*
 * Keeps a single background-sound object alive across scene loads; any later copy destroys its own
 * GameObject in Awake, leaving the first one reachable through Instance.
 */
using UnityEngine;

public class BGSoundScript : MonoBehaviour
{
    static BGSoundScript instance;

    void Start()
    {
        
    }
    
    public static BGSoundScript Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    void Update()
    {
        
    }
}
