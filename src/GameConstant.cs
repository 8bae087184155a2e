/*
 * Holds two fixed distances from the camera, one for controls and one for visual effects.
 */
using UnityEngine;

public class GameConstant {
	public const float distanceFromCameraToControl = 10.0f;
	public const float distanceFromCameraToVFX = 5.0f;
}
