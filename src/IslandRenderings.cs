/*
 * Florish shows the vegetation object, first offsetting each child sprite's sorting order by this
 * object's own order, so it must run after Start.
 */
using UnityEngine;

public class IslandRenderings : MonoBehaviour
{
    public GameObject vegetation;
    SpriteRenderer spriteRenderer;
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Florish()
    {
        foreach(SpriteRenderer ren in vegetation.GetComponentsInChildren<SpriteRenderer>())
        {
            ren.sortingOrder = ren.sortingOrder + spriteRenderer.sortingOrder;
        }
        vegetation.SetActive(true);
    }
}
