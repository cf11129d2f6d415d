/*
 * Drives one puzzle tile's spawn and despawn scaling, pick-up scaling, dragging, quarter-turn
 * rotation and flipping. Each is eased and applied in LateUpdate. The movement methods only set
 * targets or start easers. LateUpdate writes the transform, keeps the renderer bounds inside
 * MovementHandler.CameraBounds and places the shadow. After a change, once no rotation, flip or
 * position easing remains, it derives the tile's grid cell and layout and reports them through the
 * CardTile and Puzzle given to Init. A static list shared by all tiles sets their render queues,
 * so the last clicked tile draws on top.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TileMover : MonoBehaviour
{
	/// <summary>
	/// Base render queue shared by all tiles; each Start overwrites it with its own material's
	/// queue plus one.
	/// </summary>
	static int rOrder = 0;
	/// <summary>
	/// Started tiles in draw order; a tile's index here is its render depth, and the last entry
	/// draws on top.
	/// </summary>
	static List<TileMover> mRenderOrderedTiles = new List<TileMover>();

	public EasingFunctions.EaseType SpawnEasing, DeSpawnEasing, PositionEasing, RotationEasing, FlipEasing, ScaleEasing;

	public float
		SpawnTime = 0.3f,
		DeSpawnTime = 0.2f,
		TranslationTime = 0.2f,
		RotationTime = 0.1f,
		FlipTime = 0.1f,
		ScaleChangeTime = 0.15f,
		pickUpScale = 1.05f;

	public int RenderQueuePosition = -1;

	public GameObject Shadow;
	public Vector3 shadowOffset;
	public Transform FlipTransform;
	public Transform TileModel;
	[HideInInspector]
	public bool 
		HasBeenPlaced;

	Collider[] tColliders;

	/// <summary>
	/// currentRotation indexes these yaw angles; currentFacing uses 0 for face up and 2 for
	/// flipped, so rotations[2] supplies the 180 degree flip angle.
	/// </summary>
	float[] rotations = new float[]{0f, 90f, 180f, 270f};
	[SerializeField]
	int 
		currentRotation = 0,
		currentFacing = 0;

	AngleEaser rotationEaser, facingEaser;
	FloatEaser scaleEaser;
	Vector3Easer positionEaser, spawnEaser, despawnEaser;
	/// <summary>
	/// targetPosition is the world position LateUpdate writes every frame; rOffset is the grab
	/// offset turned into the tile's local frame and applied to the model child.
	/// </summary>
	Vector3 targetPosition, rOffset;
	Renderer myRenderer;
	Material myMat;
	Material shadowMat;
	
	Coroutine spawnRoutine;
	Vector3 initialPosition;
	/// <summary>
	/// Pose restored by SetControllable; initialFacing is set to 0 in Start.
	/// </summary>
	int initialRotation, initialFacing;
	CardTile tProps;
	Puzzle puzzleRef;
	/// <summary>
	/// Set whenever the pose changes; LateUpdate reports the new state once all easing ends, then
	/// clears it.
	/// </summary>
	bool propDirty = true;

	public Vector3 CurrentPivot { get { return myRenderer.transform.position - Offset; } }
	public bool AnimatingSpawn { get; private set; }
	public Vector3 Offset { get; private set; }
	public bool IsRotating { get; private set; }

	void Start()
	{
		spawnEaser = new Vector3Easer(SpawnEasing);
		despawnEaser = new Vector3Easer(DeSpawnEasing);

		tColliders = GetComponentsInChildren<Collider>();
		AnimatingSpawn = false;
		mRenderOrderedTiles.Add(this);
		
		currentRotation = RotationToIndex (transform.rotation.eulerAngles.y);
		initialRotation = currentRotation;
		
		initialPosition = TileModel.localPosition;
		initialFacing = 0;
		
		targetPosition = transform.position;
		myRenderer = GetComponentInChildren<Renderer>();
		// A per-tile material copy lets each tile hold its own render queue.
		myRenderer.material = new Material(myRenderer.material);
		myRenderer.material.name = name;
		myMat = myRenderer.material;
		Shadow.SetActive(true);

		if(Shadow != null)
			shadowMat = Shadow.GetComponentInChildren<SpriteRenderer>().material;
		
		// The tiles' orders start one past the material's own queue.
		rOrder = myMat.renderQueue + 1;
		// A new tile takes the last depth in the shared list.
		SetRenderOrder(mRenderOrderedTiles.Count - 1);
		// OnValidate creates the easers used by every movement method, so it must run here before
		// any of them.
		OnValidate();
		GetComponentInChildren<Collider>().enabled = false;

		// The tile starts hidden at zero scale; SpawnAnimation enables its colliders only when
		// growing ends.
		transform.localScale = Vector3.zero;
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Recreates the easers from the easing types chosen in the inspector and restarts scale,
	/// rotation and flip easing, which marks the tile as rotating and dirty.
	/// </summary>
	void OnValidate()
	{
		rotationEaser = new AngleEaser (RotationEasing);
		facingEaser = new AngleEaser (FlipEasing);
		scaleEaser = new FloatEaser(ScaleEasing);
		positionEaser = new Vector3Easer (PositionEasing);
		PickUp(false);
		Rotate (0);
		Flip (0);
	}

	/// <summary>
	/// Binds the tile to its card data and puzzle, stops all easing and sets rotation and facing
	/// directly from the card layout. For a flipped layout the yaw is negated, so rotation 90
	/// flipped gives a yaw of -90.
	/// </summary>
	public void Init(CardTile gTile, Puzzle cPuzzle)
	{
		tProps = gTile;
		puzzleRef = cPuzzle;

		HasBeenPlaced = false;
		rotationEaser.Stop ();
		facingEaser.Stop ();
		scaleEaser.Stop ();
		positionEaser.Stop ();
		transform.localScale = Vector3.one;
		
		if(tProps.currentLayout.flipped)
		{
			currentFacing = 2;
		} else {
			currentFacing = 0;
		}
		currentRotation = RotationToIndex(tProps.currentLayout.rotation);

		if(currentFacing == 2)
		{
			transform.localEulerAngles = new Vector3(0f, -rotations[currentRotation], 0f);
		} else {
			transform.localEulerAngles = new Vector3 (0f, rotations [currentRotation], 0f);
		}

		// Facing index 0 or 2 gives a z angle of 0 or 180 degrees on the flip child.
		FlipTransform.localEulerAngles = new Vector3 (0f, 0f, rotations [currentFacing]);
	}

	/// <summary>
	/// Places the tile's centre at its card cell plus the renderer's half extents and the offset;
	/// xTilePos 2, extent 1 and offset 0.5 give x 3.5. The model child is reset first so the bounds
	/// exclude any grab offset.
	/// </summary>
	public void InitPosition(CardTile gTile, Vector3 offset)
	{
		transform.GetChild(0).localPosition = Vector3.zero;
		float
			xPos = gTile.xTilePos + myRenderer.bounds.extents.x + offset.x,
			yPos = gTile.yTilePos + myRenderer.bounds.extents.z + offset.z;
		transform.position = new Vector3 (xPos, transform.position.y, yPos);
		targetPosition = transform.position;
	}

	public void SetRenderOrder(int rDepth)
	{
		// The depth is doubled so the shadow can take the queue value just below its tile; with
		// rOrder 3001 and depth 2 the tile gets 3005 and the shadow 3004.
		myMat.renderQueue = rOrder + rDepth * 2;
		if(Shadow != null)
			shadowMat.renderQueue = myMat.renderQueue - 1;
		RenderQueuePosition = rDepth;
	}

	/// <summary>
	/// Restores the grab offset, pose and rotation indices captured in Start.
	/// </summary>
	public void SetControllable(bool value)
	{
		rOffset = Vector3.zero;
		TileModel.localPosition = initialPosition;
		transform.eulerAngles = new Vector3(0f, rotations[initialRotation], rotations[initialFacing]);
		currentRotation = initialRotation;
		currentFacing = initialFacing;
	}

	/// <summary>
	/// Turns the renderer's minimum corner into integer grid coordinates, stores them and the
	/// current layout on the card, then notifies the puzzle. Adding cardOffset plus 0.5 before
	/// Convert.ToInt32 snaps the corner to its cell; bounds.min.x 1.9 with cardOffset.x 0 gives
	/// 2.4, so x 2.
	/// </summary>
	public void OnObjectStateChanged()
	{
		// Init must have run first; otherwise nothing is reported.
		if (tProps == null) {
			Debug.LogWarning("GenCardTile has not been init");
			return;
		}

		Vector3 tPoint = new Vector3(GameLogic.cardOffset.x + 0.5f, 0f, GameLogic.cardOffset.y + 0.5f) + myRenderer.bounds.min;
		int xLocal = System.Convert.ToInt32 (tPoint.x);
		int yLocal = System.Convert.ToInt32 (tPoint.z);

		tProps.layoutId = GetLayout ();
		tProps.ChangePosition (xLocal, yLocal);

		puzzleRef.OnTilePropertyChanged (tProps, this);
	}

	/// <summary>
	/// Prepares a grab at the touched point. It computes the cell offset of the touch inside the
	/// tile, then moves the root onto the grid at the renderer centre minus that offset. The model
	/// child is shifted by the turned offset to compensate, and the tile moves to the top of the
	/// draw order.
	/// </summary>
	public void OnClicked(Vector3 newPosition)
	{
		transform.localScale = Vector3.one;
		positionEaser.Stop ();
		CalculateOffset(newPosition);
		transform.position = targetPosition = RasterPosition(new Vector3(myRenderer.bounds.center.x, transform.position.y, myRenderer.bounds.center.z) - Offset);
		transform.GetChild(0).localPosition = rOffset;

		SetDrawAsLast();
	}

	public void OnDragStart()
	{
		PickUp(true);
	}

	/// <summary>
	/// Eases from the current position to the drop point. MoveTo first stops any running easing,
	/// then the easer takes over, and LateUpdate reports the new cell once it ends.
	/// </summary>
	public void OnDragEnd(Vector3 endPosition)
	{
		propDirty = true;
		// The tile keeps its own height whatever the y of the given point.
		endPosition.y = transform.position.y;
		MoveTo(endPosition);
		positionEaser.Start (transform.position, endPosition, TranslationTime);

		PickUp(false);
	}

	public void OnDrag(Vector3 newPosition)
	{
		MoveTo(newPosition);
	}

	/// <summary>
	/// A flipped tile steps the other way, matching the negated yaw used in Init.
	/// </summary>
	public void RotateTile()
	{
		if(currentFacing == 2)
		{
			Rotate(-1);
		} else {
			Rotate(1);
		}
	}

	public void FlipTile()
	{
		Flip(1);
	}

	public void Hide()
	{
		// Coroutines cannot start on an inactive object, so an already hidden tile is skipped.
		if(!isActiveAndEnabled)
			return;
		
		// Stopping coroutines first keeps a running spawn from fighting the despawn over the
		// scale.
		StopAllCoroutines ();
		AnimatingSpawn = true;
		StartCoroutine (DeSpawnAnimation ());
	}

	public void Show()
	{
		StopAllCoroutines ();
		AnimatingSpawn = true;
		StartCoroutine (SpawnAnimation ());
	}

	/// <summary>
	/// Eases scale from near zero to one, writing each value at end of frame. Colliders are enabled
	/// and AnimatingSpawn cleared only when the easer finishes, so the tile cannot be touched while
	/// growing.
	/// </summary>
	IEnumerator SpawnAnimation ()
	{
		if(Shadow != null)
			Shadow.SetActive(false);

		transform.localScale = new Vector3(float.Epsilon, float.Epsilon, float.Epsilon);
		spawnEaser.Start (transform.localScale, Vector3.one, SpawnTime, Random.Range (0.15f, 0.3f));
		
		while(!spawnEaser.Finished)
		{
			transform.localScale = spawnEaser.GetCurrentValue ();

			yield return new WaitForEndOfFrame ();
		}

		foreach(Collider c in tColliders)
			c.enabled = true;
		AnimatingSpawn = false;

		yield return null;
	}

	/// <summary>
	/// Disables colliders first so a shrinking tile cannot be picked, eases scale down, then
	/// deactivates the object, which triggers OnDisable and stops all easing.
	/// </summary>
	IEnumerator DeSpawnAnimation ()
	{
		if(Shadow != null)
			Shadow.SetActive (false);
		foreach(Collider c in tColliders)
			c.enabled = false;

		Vector3 end = new Vector3(float.Epsilon, float.Epsilon, float.Epsilon);
		despawnEaser.Start (transform.localScale, end, DeSpawnTime, Random.Range (0f, 0.1f));
		
		while(!despawnEaser.Finished)
		{
			transform.localScale = despawnEaser.GetCurrentValue ();
			
			yield return new WaitForEndOfFrame ();
		}
		
		gameObject.SetActive(false);
		AnimatingSpawn = false;

		yield return null;
	}

	/// <summary>
	/// Finds the layout matching the current world yaw and roll. With rotation mappings, the first
	/// one whose x and y lie within 1 degree of the y and z euler angles wins. Otherwise it takes
	/// the index of the first layout with matching rotation and flip state. With no match the
	/// result is 0; yaw 89.6 matches a layout rotated 90.
	/// </summary>
	int GetLayout()
	{
		int currentLayout = 0;
		
		float 
			rY = transform.rotation.eulerAngles.y,
			rZ = transform.rotation.eulerAngles.z;

		if (tProps.TileRef.rotationLayoutMap.Count > 0)
		{
			for (int i = 0; i < tProps.TileRef.rotationLayoutMap.Count; i++)
			{
				RotationLayoutMapping r = tProps.TileRef.rotationLayoutMap[i];
				
				if (Mathf.Abs(rY - r.rotation.x) < 1f && Mathf.Abs(rZ - r.rotation.y) < 1f)
				{
					currentLayout = r.layoutId;
					break;
				}
			}
		}

		else
		{
			bool flip = false;

			if(currentFacing == 2)
				flip = true;

			for (int i = 0; i < tProps.TileRef.layouts.Length; i++)
			{
				TileLayout t = tProps.TileRef.layouts[i];
				
				if (Mathf.Abs(rY - t.rotation) < 1f && flip == t.flipped)
				{
					currentLayout = i;
					break;
				}
			}
		}

		return currentLayout;
	}

	/// <summary>
	/// Maps an angle within 1 degree of 0, 90, 180 or 270 to its index; 270.4 gives 3. Any other
	/// angle, such as 359.5, falls back to 0.
	/// </summary>
	int RotationToIndex(float angle)
	{
		for (int i = 0; i < rotations.Length; i++) {
			if(Mathf.Abs(angle - rotations[i]) <= 1f)
				return i;
		}
		return 0;
	}

	/// <summary>
	/// Moves this tile to the end of the shared list and renumbers every tile, so depths stay
	/// contiguous from 0. With A, B, C and B clicked, the order becomes A, C, B with depths 0, 1,
	/// 2.
	/// </summary>
	private void SetDrawAsLast()
	{
		mRenderOrderedTiles.Remove(this);
		mRenderOrderedTiles.Add(this);

		for (int i = 0; i < mRenderOrderedTiles.Count; i++)
		{
			TileMover m = mRenderOrderedTiles[i];
			m.SetRenderOrder(i);
		}
	}

	/// <summary>
	/// Eases uniform scale to pickUpScale when selected or back to 1, starting from the current x
	/// scale so an interrupted change carries on. The shadow is reactivated because spawning and
	/// rotating hide it.
	/// </summary>
	void PickUp(bool select)
	{
		if(!Shadow.activeSelf)
			Shadow.SetActive(true);
		if(select)
		{
			scaleEaser.Start (transform.localScale.x, pickUpScale, ScaleChangeTime);
		} else {
			scaleEaser.Start (transform.localScale.x, 1f, ScaleChangeTime);
		}
	}

	/// <summary>
	/// Finds which unit cell of the tile the touch landed in and takes that cell's centre. Adding
	/// extents measures from the tile's corner, truncation picks the cell, and +0.5 centres it
	/// before extents are removed. On x, a hit 0.3 past the model child's position with extent 1
	/// gives 0.7, cell 0, centre 0.5, offset -0.5.
	/// </summary>
	void CalculateOffset(Vector3 HitWorldPosition)
	{
		Offset = transform.GetChild(0).position - HitWorldPosition + myRenderer.bounds.extents;
		float xLocal = (int) Offset.x;
		float yLocal = (int) Offset.z;
		Offset = new Vector3(xLocal + 0.5f, myRenderer.bounds.extents.y, yLocal + 0.5f);
		Offset -= myRenderer.bounds.extents;

		// The offset is turned by the negated euler angles so it can be applied in the model
		// child's local space.
		rOffset = Quaternion.Euler(-transform.eulerAngles) * Offset;
	}

	void MoveTo(Vector3 newPosition)
	{
		// Without stopping the easer, LateUpdate would overwrite the new target with the eased
		// value.
		positionEaser.Stop ();
		targetPosition = new Vector3 (newPosition.x, transform.position.y, newPosition.z);
	}

	/// <summary>
	/// Reads the current index from the live yaw, steps it with wraparound and eases between the
	/// two angles. Index 3 plus 1 wraps to 0, easing 270 to 0. The shadow is hidden while turning.
	/// </summary>
	void Rotate(int rotation)
	{
		if(Shadow.activeSelf)
			Shadow.SetActive(false);

		IsRotating = true;
		propDirty = true;
		currentRotation = RotationToIndex(transform.localEulerAngles.y);
		int previousRotation = currentRotation;
		currentRotation += rotation;
		
		if(currentRotation >= 4)
			currentRotation -= 4;
		if(currentRotation < 0)
			currentRotation += 4;
		
		rotationEaser.Start(rotations[previousRotation], rotations[currentRotation], RotationTime);
	}
	
	/// <summary>
	/// Toggles facing between 0 and 2 and eases the flip child's z angle between 0 and 180 to
	/// match.
	/// </summary>
	void Flip(int dir)
	{
		if(Shadow.activeSelf)
			Shadow.SetActive(false);

		IsRotating = true;
		propDirty = true;

		if(currentFacing == 0)
		{
			currentFacing = 2;
			facingEaser.Start (0f, 180f, FlipTime);
		} else {
			currentFacing = 0;
			facingEaser.Start(180f, 0f, FlipTime);
		}
	}

	void OnDestroy()
	{
		// Keeps a destroyed tile out of later renumbering.
		mRenderOrderedTiles.Remove(this);
	}

	/// <summary>
	/// Stops all easing and clears the flags, so a hidden tile neither keeps animating nor reports
	/// a stale change when shown again.
	/// </summary>
	void OnDisable()
	{
		rotationEaser.Stop ();
		facingEaser.Stop ();
		scaleEaser.Stop ();
		positionEaser.Stop ();
		IsRotating = false;
		propDirty = false;
	}

	void LateUpdate()
	{
		float 
			xNeed = 0f, 
			zNeed = 0f;
		bool needAdjust = false;
		bool posEaserDone = false;

		if (!scaleEaser.Finished)
		{
			float scale = scaleEaser.GetCurrentValue ();
			transform.localScale = new Vector3(scale, scale, scale);
			// The shadow follows the tile's scale.
			if(Shadow != null)
				Shadow.transform.localScale = transform.localScale;
		}

		if (!rotationEaser.Finished)
		{
			transform.localEulerAngles = new Vector3(0f, rotationEaser.GetCurrentValue(), transform.localEulerAngles.z);
		}
			
		if (!facingEaser.Finished)
		{
			FlipTransform.localEulerAngles = new Vector3(0f, 0f, facingEaser.GetCurrentValue());
		}

		if (!positionEaser.Finished)
		{
			targetPosition = positionEaser.GetCurrentValue ();
			// Can only be true on a frame where the easer was still running when checked.
			posEaserDone = positionEaser.Finished;
		}

		transform.position = targetPosition;

		// Pushes the tile back inside the camera bounds with 0.5 of extra margin; bounds.min.z
		// -5.2 against a camera min of -5 needs 0.7. Per axis only the last side checked is kept,
		// so the max check wins when both overflow.
		if(myRenderer.bounds.min.z < MovementHandler.CameraBounds.min.z)
		{
			zNeed = MovementHandler.CameraBounds.min.z - myRenderer.bounds.min.z + 0.5f;
			needAdjust = true;
		}

		if(myRenderer.bounds.max.z > MovementHandler.CameraBounds.max.z)
		{
			zNeed = -(myRenderer.bounds.max.z - MovementHandler.CameraBounds.max.z) - 0.5f;
			needAdjust = true;
		}
		
		if(myRenderer.bounds.min.x < MovementHandler.CameraBounds.min.x)
		{
			xNeed = MovementHandler.CameraBounds.min.x - myRenderer.bounds.min.x + 0.5f;
			needAdjust = true;
		}

		if(myRenderer.bounds.max.x > MovementHandler.CameraBounds.max.x)
		{
			xNeed = -(myRenderer.bounds.max.x - MovementHandler.CameraBounds.max.x) - 0.5f;
			needAdjust = true;
		}

		if (needAdjust) {
			// While rotating, or on the frame position easing ends, the corrected point is snapped
			// to the grid and eased to through OnDragEnd. During a drag it just replaces the
			// target.
			if (IsRotating || posEaserDone) {
				OnDragEnd (RasterPosition (new Vector3 (transform.position.x + xNeed, transform.position.y, transform.position.z + zNeed)));
			} else {
				targetPosition = new Vector3(transform.position.x + xNeed, transform.position.y, transform.position.z + zNeed);
			}
		}

		// The factor is 0 at scale 1 and 1 at pickUpScale, so the shadow offset grows as the tile
		// lifts. Scale 1.025 with pickUpScale 1.05 gives 0.5.
		float pickupfactor = (1f - transform.localScale.x) / (1f - pickUpScale); 
		Vector3 offsetFactored = shadowOffset * pickupfactor;

		// The shadow sits under the renderer's centre, at the root height minus the renderer's
		// half height.
		if(Shadow != null)
			Shadow.transform.position = new Vector3(myRenderer.bounds.center.x + offsetFactored.x, 
				transform.position.y - myRenderer.bounds.extents.y , myRenderer.bounds.center.z + offsetFactored.z);

		IsRotating = !rotationEaser.Finished || !facingEaser.Finished;

		// The cell and layout are reported once, after rotation, flip and position easing have all
		// stopped.
		if(propDirty && !IsRotating && positionEaser.Finished)
		{
			OnObjectStateChanged ();
			propDirty = false;
		}
	}

	/// <summary>
	/// Rounds x and z to a grid shifted by cardOffset's distance from its nearest integer. With
	/// cardOffset.x 0.5, x 2.3 becomes round(2.8) = 3, minus 0.5 = 2.5. System.Math.Round rounds
	/// halves to even.
	/// </summary>
	public static Vector3 RasterPosition(Vector3 pos)
	{
		float xOffsetASB = Mathf.Abs (GameLogic.cardOffset.x - (float)System.Math.Round (GameLogic.cardOffset.x));
		float yOffsetASB = Mathf.Abs (GameLogic.cardOffset.y - (float)System.Math.Round (GameLogic.cardOffset.y));
		float xR = (float)System.Math.Round (pos.x + xOffsetASB);
		float yR = (float)System.Math.Round (pos.z + yOffsetASB);
		float xR2 = xR - xOffsetASB;
		float yR2 = yR - yOffsetASB;
		
		return new Vector3(xR2, pos.y, yR2);
	}
}
