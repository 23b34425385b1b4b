/*
 * Per-piece component holding two indices, a placed flag, and a base depth and rotation, plus a
 * small integer wrapper.
 */
using UnityEngine;
using System;
public class IndexScript : MonoBehaviour {

    public int pieceIdx = 0;    
    public int pieceIdxInArr = 0;
    public bool isPlaced = false;
    public float baseZPos=0;
    public Quaternion baseRotation;
    public IndexScript()
    {
        
    }
}
public class Index
{
    int _idx = 0;
    public int Idx{ get{ return _idx; } set{ _idx = value; } }
}
