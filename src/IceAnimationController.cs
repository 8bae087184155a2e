/*
 * Fades an ice sprite from transparent to opaque over 1.7 units and back out over 0.3 units, each
 * multiplied by the skill time scale. It does this each time its object is re-enabled.
 */
using UnityEngine;
using System.Collections;

public class IceAnimationController : MonoBehaviour
{
	public tk2dSprite sprite;
	private bool isStarted;

	protected void OnEnable() {
		// The first OnEnable only marks the component as started; the animation plays from the
		// second enablement on.
		if (!isStarted) {
			isStarted = true;
		} else {
			StartCoroutine(playAnimation());
		}
	}

	IEnumerator playAnimation() {
		// Durations are multiplied by 0.1 because Time.timeScale is 0.1 during a skill; for
		// example WaitForSeconds(0.17) then lasts 1.7 real seconds.
		float timeScale = Skill.skillEvaluationAnimationTimeScale;
		sprite.color = new Color(1,1,1,0);
		SpriteColorAnimationPlayer player = gameObject.AddComponent<SpriteColorAnimationPlayer>();
		player.sprite = sprite;
		player.toColor = new Color(1,1,1,1);
		player.duration = 1.7f * timeScale;
		yield return new WaitForSeconds(1.7f * timeScale);
		player = gameObject.AddComponent<SpriteColorAnimationPlayer>();
		player.sprite = sprite;
		player.toColor = new Color(1,1,1,0);
		player.duration = 0.3f * timeScale;
	}

	protected void OnDisable() {
		// Removes a colour player still attached when the object is disabled.
		SpriteColorAnimationPlayer player = gameObject.GetComponent<SpriteColorAnimationPlayer>();
		if (player != null) {
			Destroy(player);
		}
	}
}
