/*
 * Spawns NumberOfNPC text objects at the world origin when the scene starts. Each one shows a
 * yellow "@" at font size 96, either as a TextMeshPro component or as a legacy TextMesh that uses
 * TheFont. SpawnType picks one kind for the whole pool. No references to the spawned objects are
 * kept.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {

        /// <summary>
        /// 0 spawns TextMeshPro objects. Any other value spawns TextMesh objects.
        /// </summary>
        public int SpawnType = 0;
        public int NumberOfNPC = 12;
        public Font TheFont;

        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            // Spawn a pool of text object using TextMesh or TextMeshPro
            for (int i = 0; i < NumberOfNPC; i++)
            {
                if (SpawnType == 0) // TextMeshPro Text
                {
                      GameObject go = new GameObject();
                      go.transform.position = new Vector3(0, 0, 0f);
                      TextMeshPro tmpComponent = go.AddComponent<TextMeshPro>();
                      tmpComponent.alignment = TextAlignmentOptions.Center;
                      tmpComponent.fontSize = 96;
                      tmpComponent.text = "@";        
                      tmpComponent.color = new Color32(
                          255,
                          255,
                          0,
                          255);
                    } 
                    else // TextMesh Component
                    {

                        GameObject go = new GameObject();
                        go.transform.position = new Vector3(0, 0, 0f);
                        TextMesh textMesh = go.AddComponent<TextMesh>();
                        // The renderer gets TheFont's material so the glyphs draw from that font's
                        // texture. TheFont must be assigned whenever SpawnType is not 0, because
                        // its material is read here.
                        textMesh.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                        textMesh.font = TheFont;
                        textMesh.anchor = TextAnchor.MiddleCenter;
                        textMesh.fontSize = 96;
                        textMesh.color = new Color32(
                            255,
                            255,
                            0,
                            255);
                        textMesh.text = "@";
                }
            }
        }
    }
}
