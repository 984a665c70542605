using UnityEngine;
using System;

[Serializable]
public class DamageFX : MonoBehaviour {
	public ParticleSystem fx;
	public Renderer blinkingObject;
	public Color blinkingColor = Color.red; 
	public float blinkingTime = 0.5f;
	
	private Color initialObjectColor;
	private float endBlinkingTime;
	
	void Start ()
	{
		if(!fx)
			fx = gameObject.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
		
		// Play on awake has already started it, so it stops here. Particles then appear only when
		// ApplyDamage plays them. Needs fx assigned or a ParticleSystem on this object.
		fx.playOnAwake = false;
		fx.Stop();

		if(blinkingObject)
			initialObjectColor = blinkingObject.material.color;
    }
	
	public void Update()
	{
		if(blinkingObject)
		{
			if(endBlinkingTime > Time.time)
				blinkingObject.material.color = blinkingColor;
			else
				blinkingObject.material.color = initialObjectColor;
		}
	}
	
	public void ApplyDamage(float amount){
		fx.Play(true);

		if(blinkingObject)
			endBlinkingTime = Time.time + blinkingTime;
	}
}
