/*
 * Scene singleton that spawns a random NPC. It picks a sex with equal odds and clones a random
 * prefab for it. It then gives the clone's first SkinnedMeshRenderer a random diffuse texture and
 * a random clothing offset vector. An empty prefab or texture list logs an error and returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCSpawner : MonoBehaviour
{

    /// <summary>
    /// Set by Awake, or on demand by the Instance getter.
    /// </summary>
    static NPCSpawner instance = null;
 
    public List<GameObject> malePrefabs;
    public List<GameObject> femalePrefabs;
    public List<Texture> maleTextures;
    public List<Texture> femaleTextures;
    /// <summary>
    /// Each Min/Max pair bounds one component of the "_Offset" shader vector. Shirt pairs feed X
    /// and Y, pants pairs feed Z and W. Both ends are inclusive because max + 1 is passed to the
    /// integer Random.Range.
    /// </summary>
    [Header("Male clothes random colours")]
    public int maleShirtMinRandomX;
    public int maleShirtMinRandomY;
    public int malePantsMinRandomZ;
    public int malePantsMinRandomW;
    public int maleShirtMaxRandomX;
    public int maleShirtMaxRandomY;
    public int malePantsMaxRandomZ;
    public int malePantsMaxRandomW;
    [Header("Female clothes random colours")]
    public int femaleShirtMinRandomX;
    public int femaleShirtMinRandomY;
    public int femalePantsMinRandomZ;
    public int femalePantsMinRandomW;
    public int femaleShirtMaxRandomX;
    public int femaleShirtMaxRandomY;
    public int femalePantsMaxRandomZ;
    public int femalePantsMaxRandomW;


    /// <summary>
    /// Returns null if no NPCSpawner exists in the scene. A null result is stored, so the next call
    /// searches again.
    /// </summary>
    public static NPCSpawner Instance
    {
        get
        {
            NPCSpawner tmp;
            if( instance != null)
            {
                tmp = instance;
            }
            else
            {
                tmp = FindObjectOfType<NPCSpawner>();
                instance = tmp;
            }
            return tmp;
        }
    }

    /// <summary>
    /// The first spawner to wake becomes the instance; any other destroys its whole GameObject.
    /// </summary>
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
        }
    }

    public GameObject InstantiateNPC(Vector3 position, Quaternion rotation, Transform parent = null)
    {
        GameObject NPCObjectTmp = null;
        // Integer Random.Range excludes its maximum, so sex is 0 or 1.
        int sex = Random.Range(0, 2);
        if(sex == 0) //mezczyzna
        {
            if(malePrefabs.Count == 0)
            {
                Debug.LogError("NPC: No male prefabs");
                return null;
            }
                

            if(maleTextures.Count == 0)
            {
                Debug.LogError("NPC: No male textures");
                return null;
            }
                

            // The same exclusive bound covers prefab indices 0 to Count - 1.
            NPCObjectTmp = Instantiate(malePrefabs[Random.Range(0, malePrefabs.Count)], position, rotation, parent);

            //dodanie textury meshowi
            SkinnedMeshRenderer npcMeshRenderer = NPCObjectTmp.GetComponentInChildren<SkinnedMeshRenderer>();
            // Reading material gives this renderer its own material instance, so the texture and
            // offset don't change the prefab's shared material. The prefab must contain a
            // SkinnedMeshRenderer.
            npcMeshRenderer.material.SetTexture("_Diffuse", maleTextures[Random.Range(0, maleTextures.Count)]);
            // Example: with maleShirtMinRandomX = 0 and maleShirtMaxRandomX = 3, X is 0, 1, 2 or
            // 3.
            npcMeshRenderer.material.SetVector("_Offset", new Vector4(Random.Range(maleShirtMinRandomX, maleShirtMaxRandomX + 1), 
                                                                      Random.Range(maleShirtMinRandomY, maleShirtMaxRandomY + 1),
                                                                      Random.Range(malePantsMinRandomZ, malePantsMaxRandomZ + 1), 
                                                                      Random.Range(malePantsMinRandomW, malePantsMaxRandomW + 1)));
        }
        else  //kobieta
        {
            if (femalePrefabs.Count == 0)
            {
                Debug.LogError("NPC: No female prefabs");
                return null;
            }

            if (femaleTextures.Count == 0)
            {
                Debug.LogError("NPC: No female textures");
                return null;
            }
            Debug.Log("Instantiate female NPC");
            NPCObjectTmp = Instantiate(femalePrefabs[Random.Range(0, femalePrefabs.Count)], position, rotation, parent);
            //dodanie textury meshowi
            SkinnedMeshRenderer npcMeshRenderer = NPCObjectTmp.GetComponentInChildren<SkinnedMeshRenderer>();
            npcMeshRenderer.material.SetTexture("_Diffuse", femaleTextures[Random.Range(0, femaleTextures.Count)]);
            npcMeshRenderer.material.SetVector("_Offset", new Vector4(Random.Range(femaleShirtMinRandomX, femaleShirtMaxRandomX + 1),
                                                                        Random.Range(femaleShirtMinRandomY, femaleShirtMaxRandomY + 1),
                                                                        Random.Range(femalePantsMinRandomZ, femalePantsMaxRandomZ + 1),
                                                                        Random.Range(femalePantsMinRandomW, femalePantsMaxRandomW + 1)));
        }

        return NPCObjectTmp;
    }

    /// <summary>
    /// Spawns up to 20 NPCs in a row along X. It moves 1.2 units only after a spawn succeeds, so a
    /// failed attempt leaves no gap.
    /// </summary>
    void Test()
    {
        float step = 0;
        for (int i = 0; i < 20; i++)
        {
           GameObject tmp = InstantiateNPC(new Vector3(step, 0, 0), Quaternion.identity);
            if (tmp != null)
            {
                step += 1.2f;
            }
        }
    }

}
