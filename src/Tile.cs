/*
 * A board tile whose four booleans record which sides are open. The rotate methods turn these
 * flags a quarter turn and tween the visual toward a tracked endAngle. At Start, Init reads the z
 * rotation from the scene and applies that many quarter turns, so the flags match how the tile is
 * placed.
 */
using UnityEngine;

public class Tile : MonoBehaviour {
	public bool up;
	public bool down;
	public bool left;
	public bool right;

	

	public TweenPosition tweenPosition;
	public TweenScale tweenScale;
	public TweenRotation tweenRotation;

	public bool isEndpoint;
	private float endAngle;

	private void Start()
	{
		Init();
	}

	private BelrafenTilesGamePlayController gameplayCtrl;
	public BelrafenTilesGamePlayController GameplayCtrl
	{
		get
		{
			if (gameplayCtrl == null)
			{
				// Found by object name once, then cached.
				gameplayCtrl = GameObject.Find("PanelGamePlay").GetComponent<BelrafenTilesGamePlayController>();
			}
			return gameplayCtrl;
		}
	}

	protected void Init(){
		float angle = gameObject.transform.rotation.eulerAngles.z;
		RotateToAngle(angle);
	}



	public bool IsBlank(){
		return !(up || down || left || right);
	}

	/// <summary>
	/// Numbers the outs.
	/// </summary>
	/// <returns>The outs.</returns>
	public int numOuts(){
		// Gives 0 to 4; Player.PlacedTile multiplies the placement score by it.
		return (up?1:0) + (down?1:0) + (left?1:0) + (right?1:0);
	}

	private void PlayRotate()
	{
		tweenRotation.StopAllCoroutines();
		tweenRotation.from = this.transform.eulerAngles;
		tweenRotation.to = new Vector3(0, 0, endAngle);
		tweenRotation.ResetToBeginning();
		tweenRotation.PlayForward();
	}

	/// <summary>
	/// Rotates the tile left.
	/// </summary>
	public void RotateLeft(){
		bool temp = this.up;
		this.up = this.right;
		this.right = this.down;
		this.down = this.left;
		this.left = temp;

		// Wrapping before the add keeps endAngle between 90 and 360 after each left turn, for
		// example 360 becomes 0 and then 90.
		if (endAngle >= 360)
			endAngle -= 360;

		endAngle += 90;

		PlayRotate();
	}

	/// <summary>
	/// Rotates the tile right.
	/// </summary>
	public void RotateRight(){
		bool temp = this.up;
		this.up = this.left;
		this.left = this.down;
		this.down = this.right;
		this.right = temp;

		if (endAngle < 0)
			endAngle += 360;

		endAngle -= 90;

		PlayRotate();
	}

	/// <summary>
	/// Assigns the texture.
	/// </summary>
	/// <param name="texture">Texture.</param>
	public void AssignTexture(Texture texture){
		GetComponent<UITexture>().mainTexture = texture;
	}

	/// <summary>
	/// Rotates the tile to a given angle.
	/// </summary>
	/// <param name="angle">Angle.</param>
	public void RotateToAngle(float angle){
		// For example, 180 gives two left turns and -90 gives one right turn. Angles are rounded
		// to the nearest quarter.
		int rotate = Mathf.RoundToInt(angle/90);
		int absRotate = Mathf.Abs(rotate);
		for(int i = 0; i < absRotate; i++){
			if(rotate < 0){
				RotateRight();
			}
			else{
				RotateLeft();
			}
		}
	}
}
