/*
 * Each frame, including in the editor, points the Node on this object at its nearest Island by
 * center distance. With no islands the reference becomes null, and without a Node nothing happens.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NodeIsland : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        UpdateClosest();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateClosest();
    }

    private void UpdateClosest() {
        Island closestIsland = null;
        Node myself = GetComponent<Node>();
        if (myself == null) {
            return;
        }
        
        // Starting from float.MaxValue lets the first island always win the comparison.
        float shortestDistance = float.MaxValue;
        var islands = FindObjectsOfType<Island>();
        foreach (var island in islands) { 
            float distance = (island.transform.position - myself.transform.position).magnitude;
            if (distance < shortestDistance) {
                closestIsland = island;
                shortestDistance = distance;
            }
        }

        myself.island = closestIsland;
    }
}
