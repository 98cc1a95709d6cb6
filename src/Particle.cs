using UnityEngine;

/// <summary>
/// A sprite particle: it moves by Velocity and Acceleration, spins by AngularVelocity (degrees per
/// second), fades out over its Life in seconds and is then destroyed.
/// </summary>
public class Particle : MonoBehaviour {
	public static Particle Find(string path) {
		return GameObject.Find(path).GetComponent<Particle>();
	}
	
	public Color Color {
		set { color = value; }
	}
	public Vector3 Velocity { get; set; }
	public Vector3 Acceleration { get; set; }
	public float AngularVelocity { get; set; }
	public float Life { get; set; }
	/// <summary>
	/// Size relative to the prototype.
	/// </summary>
	public float Scale {
		get { return scale; }
		set {
			scale = value;
			transform.localScale = scaleInitial * value;
		}
	}
	
	private tk2dSprite sprite;
	private Color color;
	private Vector3 scaleInitial;
	private float scale = 1;
	private float angle;
	private float age;
	
	/// <summary>
	/// A copy at position, turned by angle degrees.
	/// </summary>
	public Particle Clone(Vector3 position, float angle) {
		var particle = ObjectExt.Clone(this);
		particle.transform.position = position;
		particle.transform.rotation = Quaternion.Euler(0, 0, angle);
		particle.angle = angle;
		return particle;
	}
	
	private void Awake() {
		sprite = GetComponent<tk2dSprite>();
		color = sprite.color;
		scaleInitial = transform.localScale;
	}
	
	private void Update() {
		age += Time.deltaTime;
		if(age >= Life) {
			Destroy(gameObject);
			return;
		}
		
		Velocity += Acceleration * Time.deltaTime;
		transform.position += Velocity * Time.deltaTime;
		angle += AngularVelocity * Time.deltaTime;
		transform.rotation = Quaternion.Euler(0, 0, angle);
		
		var faded = color;
		faded.a *= 1 - age / Life;
		sprite.color = faded;
	}
}
