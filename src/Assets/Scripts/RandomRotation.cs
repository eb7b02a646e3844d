/*
 * Each time the object is enabled, picks a random local rotation within plus or minus the range on
 * each chosen axis and applies it.
 */
using UnityEngine;

public class RandomRotation:MonoBehaviour {

	public float m_RotationRange;	//旋转角度范围
	public bool m_RandomRotX;		//X轴是否随机旋转
	public bool m_RandomRotY;		//Y轴是否随机旋转
	public bool m_RandomRotZ;		//Z轴是否随机旋转

	private float m_ValueX;			//旋转X
	private float m_ValueY;			//旋转Y
	private float m_ValueZ;			//旋转Z
	private Transform m_Transform;	//Transform

	void Awake(){
		m_Transform = gameObject.transform;
	}

	void OnEnable(){
		if (m_RandomRotX) {
			m_ValueX = Random.Range (-m_RotationRange, m_RotationRange);
		}
		if (m_RandomRotY) {
			m_ValueY = Random.Range (-m_RotationRange, m_RotationRange);
		}
		if (m_RandomRotZ) {
			m_ValueZ = Random.Range (-m_RotationRange, m_RotationRange);
		}
		// Unselected axes keep their previous value, which stays 0 until that axis has been
		// randomized.
		m_Transform.localRotation = Quaternion.Euler (m_ValueX, m_ValueY, m_ValueZ);
	}
}
