using UnityEngine;

public class RandomRotate : MonoBehaviour
{
	/// <summary>
	/// 시작하는 최소 각도
	/// </summary>
	public int minAngle = 0;
	/// <summary>
	/// 시작하는 최대 각도
	/// </summary>
	public int maxAngle = 120;

	/// <summary>
	/// 회전 스피드
	/// </summary>
	public float angleSpeedMin = 3.0f;
	public float angleSpeedMax = 8.0f;
	private float angleSpeed = 1.0f;
	// 회전 각도
	private float angle = 0.0f;

	// 리셋을 원한다
	private bool wantReset = true;
	private float angleTarget;

	void Start()
	{
		// Starts from a random speed and target rather than the defaults.
		this.Reset();
	}

	void Update()
	{
		// 리셋을 원하면
		if(this.wantReset == true)
		{
			this.Reset();
		}

		// 각도 진행
		this.angle += this.angleSpeed*Time.deltaTime;
		transform.localRotation = Quaternion.Euler(new Vector3(0, 0, this.angle));

		// 목표각도에 도달하면
		if((this.angle > this.angleTarget && this.angleSpeed > 0) || (this.angle < this.angleTarget && this.angleSpeed < 0))
		{
			// 리셋이 필요함
			this.wantReset = true;
		}
	}

	// 새로 리셋해서 목표 각도를 정하고 각도 변화 방향을 정함.
	void Reset()
	{
		// 리셋이 필요없음
		this.wantReset = false;

		// 속도 설정
		this.angleSpeed = Random.Range(this.angleSpeedMin, this.angleSpeedMax);

		// 목표 각도 설정
		this.angleTarget = Random.Range(this.minAngle, this.maxAngle);

		// 지금 각도가 목표각도보다 180을 초과하면 360도를 빼서 줌.
		if(this.angle > this.angleTarget + 180)
		{
			this.angle -= 360;
		}
		// 지금 각도가 목표각도보다 180을 미달하면 360도를 더해줌.
		if(this.angle < this.angleTarget - 180)
		{
			this.angle += 360;
		}

		// 목표각도가 지금각도가 크면 속도는 양수로 
		if(this.angleTarget > this.angle )
		{
			this.angleSpeed = Mathf.Abs(this.angleSpeed);
		}

		// 목표각도가 지금각도가 작으면 속도는 음수
		if(this.angleTarget < this.angle)
		{
			this.angleSpeed = -Mathf.Abs(this.angleSpeed);
		}
	}
}
