/*
 * Builds objects by hand, outside any scene, to test three scripts on their own: ShadowsScript
 * copying and following an owner, the test script showing a sprite and emitting particles from its
 * shape, and ChooseImgScript writing its message.
 */
using UnityEngine;
using Xunit;

public class ComponentTests : Play
{
    /// <summary>
    /// 100×50 pixels at 100 pixels per unit with a centred pivot gives a 1×0.5-unit sprite, so its
    /// corners sit at ±0.5, ±0.25.
    /// </summary>
    static Sprite Art() => Sprite.Create(new Texture2D(100, 50), new Rect(0, 0, 100, 50), new Vector2(0.5f, 0.5f), 100);

    [Fact]
    public void Shadows_copy_each_owner_s_first_child_and_follow_it()
    {
        var owner = new GameObject("owner");
        // The owner's scale of 2 and the mask's 0.5 combine to 1, the scale expected on the
        // shadow.
        owner.transform.localScale = new Vector3(2, 2, 1);
        var mask = new GameObject("mask", typeof(SpriteMask));
        mask.transform.SetParent(owner.transform, false);
        mask.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        mask.GetComponent<SpriteMask>().sprite = Art();
        var shadows = new GameObject("shadows", typeof(ShadowsScript)).GetComponent<ShadowsScript>();
        shadows.createShadows(1);
        // The shadow takes its sprite from the SpriteMask on the owner's first child.
        shadows.setObject(0, owner);
        var shadow = shadows.transform.GetChild(0);
        Assert.Same(mask.GetComponent<SpriteMask>().sprite, shadow.GetComponent<SpriteRenderer>().sprite);

        owner.transform.position = new Vector3(3, 1, 0);
        owner.transform.rotation = Quaternion.Euler(0, 0, 30);
        // After one frame the shadow sits at the owner's position offset by (+0.1, −0.1), e.g. (3,
        // 1) becomes (3.1, 0.9), with the owner's z rotation.
        Host.Step();
        Assert.Equal(new Vector3(3.1f, 0.9f, 0), shadow.position);
        Assert.Equal(30, shadow.eulerAngles.z, 3);
        Assert.Equal(Vector3.one, shadow.localScale);
    }

    [Fact]
    public void Test_shows_its_sprite_three_times_larger_and_plays_particles_from_its_shape()
    {
        var go = new GameObject("test", typeof(SpriteRenderer));
        var ps = new GameObject("sparks", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        var script = go.AddComponent<test>();
        script.tmpSpr = Art();
        script.ps = ps;
        // One frame lets the script run; it shows the sprite at three times its size and emits
        // from a mesh built from the sprite.
        Host.Step();
        Assert.Same(script.tmpSpr, go.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(new Vector3(3, 3, 0), go.transform.localScale);
        Assert.Equal(ParticleSystemShapeType.Mesh, ps.shape.shapeType);
        Assert.Equal(new Vector3(3, 3, 3), ps.shape.scale);
        // The sprite's corner at (-0.5, 0.25) follows from Art's 1×0.5 size; six indices mean two
        // triangles.
        Assert.Equal(new Vector3(-0.5f, 0.25f, 0), ps.shape.mesh.vertices[0]);
        Assert.Equal(6, ps.shape.mesh.triangles.Length);
        Assert.True(ps.isPlaying);
        Assert.Contains("particles: sparks", Said());
    }

    [Fact]
    public void Choosing_an_image_writes_its_message()
    {
        // The message is checked exactly as written.
        new GameObject("chooser", typeof(ChooseImgScript)).GetComponent<ChooseImgScript>().click();
        Assert.Contains("log: brezky je vemeno", Said());
    }
}
