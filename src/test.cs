/*
 * Shows a sprite and makes the particle system emit from a mesh built from that sprite's geometry,
 * scaling both by _fScale.
 */
using UnityEngine;
using System;

public class test : MonoBehaviour
{

    public Sprite tmpSpr;

    public ParticleSystem ps;

    private Mesh _mesh;
    private float _fScale = 3.0f;

    // Use this for initialization
    void Start()
    {
        this.GetComponent<SpriteRenderer>().sprite = tmpSpr;

        // The z scale is 0, which flattens the object.
        transform.localScale = new Vector3(1f, 1f, 0f) * _fScale;

        // Vector2 vertices become Vector3 with z 0, and the ushort triangle indices become int.
        _mesh = new Mesh
        {
            vertices = Array.ConvertAll(tmpSpr.vertices, i => (Vector3)i),
            uv = tmpSpr.uv,
            triangles = Array.ConvertAll(tmpSpr.triangles, i => (int)i)
        };

        var shape = ps.shape;
        shape.enabled = true;
        shape.shapeType = ParticleSystemShapeType.Mesh;
        shape.scale = new Vector3(1f, 1f, 1f) * _fScale;
        shape.mesh = _mesh;


        ps.Play();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
