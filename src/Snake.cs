/*
 * Drives a snake whose head moves along its facing each frame while body segments chase the
 * segment ahead. Events set the heading, append segments and start or stop movement, which happens
 * only while running. Segments are listed in order from the head, so each segment's leader is the
 * previous entry, or the head for the first.
 */
using System.Collections.Generic;
using UnityEngine;

public class SnakeBody{
	
	public Vector3 tempPosition;
	public Vector3 tempEular;
	private float bodyDistance;
	public Transform transform;
	private Transform icon;

	public SnakeBody(Transform trans, float bodyDis, int sortingOrder)
    {
		transform = trans;
		icon = transform.GetChild (0);
		icon.GetComponent<SpriteRenderer> ().sortingOrder = sortingOrder;
		bodyDistance = bodyDis;
    }

	public Vector3 Forward{
		get{
			// The icon's local down axis is the travel direction, matching OnAngleChange, which
			// measures angles from Vector3.down.
			return -icon.up;
		}
	}

	public void SetPos(Vector3 tarPos){
		transform.position = tarPos;
		tempPosition = transform.position + transform.up * bodyDistance;
	}

	public void SetRotation(Vector3 euler){
		icon.localEulerAngles = euler;
		tempEular = euler;
	}
}
	
public class Snake : MonoBehaviour {

    [Tooltip("身体默认长度")]
    public int defaultBodyCount = 5;
    [Tooltip("身体预设")]
    public Transform bodySource;
    [Tooltip("头部")]
    public Transform head;
	[Tooltip("身体间距离")]
	public float bodyDistance = 0.8f;
	[Tooltip("速度")]
	public float speed = 0.3f;

	private List<SnakeBody> snakeBodies = new List<SnakeBody>();
	private Vector3 tempAngle = Vector3.zero;
	public SnakeBody headBody;
	private bool isGameRunning;
   
	void Awake () {

        head = transform.GetChild(0);
        headBody = new SnakeBody(transform.GetChild(0),bodyDistance,100);
    }

    private void Start()
    {
        for (int i = 0; i < defaultBodyCount; i++)
        {
            CreateBody(i);
        }
    }

    public void CreateBody()
    {
		CreateBody (snakeBodies.Count);
    }

    void OnEnable()
    {
        DDOLSingleton<EventMgr>.Instance.Reg("EvtCtrMove", OnAngleChange, this);
        DDOLSingleton<EventMgr>.Instance.Reg("EvtAddBody", OnAddBody, this);
		DDOLSingleton<EventMgr>.Instance.Reg("EvtClearBody", ClearBody, this);
		DDOLSingleton<EventMgr>.Instance.Reg("EvtSnakeStart", OnGameRun, this);
		DDOLSingleton<EventMgr>.Instance.Reg("EvtSnakePause", OnGameStop, this);
    }

	private void OnGameRun(EvtParam param){
		isGameRunning = true;
	}

	private void OnGameStop(EvtParam param){
		isGameRunning = false;
	}

    private void OnDisable()
    {
        DDOLSingleton<EventMgr>.Instance.UnRegAll(this);
    }

    private void OnDestroy()
    {
		ClearBody ();
        DDOLSingleton<EventMgr>.Instance.UnRegAll(this);
        DDOLSingleton<ObjectPoolManager>.Instance.ClearAll();
    }

	private void ClearBody(EvtParam param = null){
		isGameRunning = false;
	}

	private void Follow(SnakeBody from, SnakeBody to){
		Vector3 direction = to.transform.position - from.transform.position;		
		// Squared lengths avoid a square root; a segment already within one spacing of its leader
		// does not move.
		if (Vector3.SqrMagnitude (direction) <= bodyDistance * bodyDistance) {
			return;
		}

		// Otherwise it is pulled to exactly one spacing from its leader along the line between
		// them, e.g. leader (0,0), segment (0,2) and spacing 0.8 put it at (0,0.8).
		Vector3 offset = direction.normalized * bodyDistance;
		from.SetPos (to.transform.position - offset);
	}

    public void OnAddBody(EvtParam param)
    {
        CreateBody();
    }

	private void DoMove(){
		if (!isGameRunning) {
			return;
		}

		int i;
		if (snakeBodies.Count > 0) {
			// Runs from the tail toward the head so each segment follows where its leader stood
			// before that leader moves this frame.
			for (i = snakeBodies.Count - 2; i >= 0; i--) {
				snakeBodies[i+1].SetRotation (snakeBodies[i].transform.localEulerAngles);
				Follow (snakeBodies[i+1], snakeBodies [i]);
			}
			snakeBodies [0].SetRotation (headBody.transform.localEulerAngles);
			Follow (snakeBodies [0], headBody);
		}
	
		// Moves the head child at speed times 10 units per second along Forward, then syncs
		// headBody to it; speed 0.3 gives 3 units per second.
		headBody.SetPos (head.position += headBody.Forward.normalized * Time.deltaTime * 10f * speed);
	}

    public void OnAngleChange(EvtParam param){
		// Turns the input vector into a Z rotation from straight down, counter-clockwise positive;
		// input (1,0,0) gives 90, making Forward point along +X.
		float angle = Vector3.SignedAngle (Vector3.down, (Vector3)param.data, Vector3.forward);
		tempAngle.Set (0, 0, angle);
		headBody.SetRotation (tempAngle);
    }

	private void CreateBody(int index){
		SnakeBody leader = null;
		// Index 0 follows the head and any other index follows the previous segment, so indices
		// must be created in order.
		if (index == 0) {
			leader = headBody;
		} else {
			leader = snakeBodies [index - 1];
		}
		Transform tempBody = DDOLSingleton<ObjectPoolManager>.Instance.Spawn(bodySource, transform);
		LuaCall.SetSprite (transform, tempBody, "icon", index % 5);

		// Sorting order drops by one per segment (99, 98, ...), so segments nearer the head draw
		// on top.
		SnakeBody snakeBody = new SnakeBody (tempBody, bodyDistance, 99 - index);
		// The new segment starts one spacing along this object's up axis from its leader and
		// copies the leader's rotation.
		snakeBody.SetPos(leader.transform.position + transform.up * bodyDistance);
		tempBody.localEulerAngles = leader.transform.localEulerAngles;
		snakeBodies.Add (snakeBody);
	}

    void Update()
    {
        DoMove();
    }
}
