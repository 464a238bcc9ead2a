/*
 * Exposes one public method that plays the "kira" sound effect.
 */
using UnityEngine;
public class ResultStarEffectEvent : MonoBehaviour
{
	public void OnStarSE()
	{
		Sound.player.Play("kira");
	}
}
