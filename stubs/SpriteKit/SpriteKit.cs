// Stand-in for the sprite kit: a sprite, and a sprite animation that plays one of its named clips.
using UnityEngine;

public class exSprite : MonoBehaviour {}

public class exSpriteAnimClip {
    public string name;
}

public class exSpriteAnimation : MonoBehaviour {
    public exSpriteAnimClip[] animations = new exSpriteAnimClip[0];
    public exSpriteAnimClip current { get; private set; }

    public void Play(string clipName) {
        foreach(exSpriteAnimClip clip in animations) if(clip.name == clipName) current = clip;
    }
}
