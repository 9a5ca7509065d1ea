/*
 * Sets point filtering on each listed font's texture at start, and offers two context menu
 * commands that copy listA into listB.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class test : MonoBehaviour
{
    public Font[] fonts;

    

    private void Start()
    {
        for (int i = 0; i < fonts.Length; i++)
        {
            fonts[i].material.mainTexture.filterMode = FilterMode.Point;
        }
    }

    public List<int> listA = new List<int>();
    public List<int> listB = new List<int>();

    [ContextMenu("작동")]
    void copy()
    {
        listB = new List<int>(listA);
    }

    [ContextMenu("작동2")]
    void copy2()
    {
        listB = listA;
    }
    
    private void Update()
    {
    }

 
}
