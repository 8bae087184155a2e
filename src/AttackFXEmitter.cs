/*
 * Spawns one-shot effects from a template object that is hidden at Start. Emit clones the
 * template, shows the clone at the template's position, plays the clone's animated sprite if it
 * has one, and schedules the clone's destruction once that sprite's first clip has played through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackFXEmitter : MonoBehaviour {

    public GameObject animationPlayer;

	public void Start () {
        animationPlayer.SetActiveRecursively(false);
	}

    public void Emit()
    {
        // The clone copies the template's hidden state, so it is shown here.
        GameObject effect = (GameObject)Instantiate(animationPlayer);
        effect.SetActiveRecursively(true);
        effect.transform.position = animationPlayer.transform.position;
        tk2dAnimatedSprite animatedSprite = effect.GetComponent<tk2dAnimatedSprite>();
        if (animatedSprite != null)
        {
            animatedSprite.Play(animatedSprite.clipId);
            tk2dSpriteAnimationClip clip = animatedSprite.anim.clips[0];
            // Clip length in seconds is frame count over frame rate. For example, 12 frames at 24
            // fps destroys the clone after 0.5 s.
            float duration = clip.frames.Length / clip.fps;
            StartCoroutine(delayDestroyGO(duration, animatedSprite.gameObject));
        }
    }

    public IEnumerator delayDestroyGO(float duration, GameObject go)
    {
        yield return new WaitForSeconds(duration);
        Destroy(go);
    }
}
