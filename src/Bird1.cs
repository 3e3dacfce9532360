/*
 * Drives a slingshot projectile. After initBird ties it to the SpringJoint2D's connected body, a
 * mouse drag pulls it within maxStretch of that anchor. On release the spring pulls it until its
 * speed first drops, and then the joint is destroyed so the bird flies free. Two LineRenderers
 * draw the band from each anchor to the bird. The camera follows the bird in flight, and
 * CameraControl.SceneScale is off during the drag. A collision ends the follow and the smoke
 * trail, and five seconds later the bird bursts and is removed.
 */
using UnityEngine;

public class Bird1 : MonoBehaviour
{
    public float maxStretch = 4f;
    public GameObject smoke1;
    public GameObject smoke2;

    public Camera MainCamera;

    //负责绘制弹弓发射线的渲染器
    public LineRenderer catapultLineLeft;
    public LineRenderer catapultLineRight;

    private SpringJoint2D spring;
    private Transform catapult;
    private Ray rayToMouse;
    private Ray leftCatapultToProjectile;
    /// <summary>
    /// Holds the square of maxStretch, so drags compare against sqrMagnitude without a square root.
    /// </summary>
    private float maxStretchSqr;//最大拉伸距离
    private float circleRadius;//圈圈的半径
    private bool clickedOn;//是否鼠标按下
    private Vector2 prevVelocity;//获取当前速度
    private bool isReady;//是否准备
    private bool isFollow = false;
    private int smokeIndex = 0;

    // Start is called before the first frame update
    void Awake()
    {

    }
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
        if (isReady)
        {
            if (clickedOn)
            {
                Dragging();
            }

            // Runs only while the joint exists, so the launch check and the band drawing stop once
            // it has been destroyed.
            if (spring != null)
            {
                if (!GetComponent<Rigidbody2D>().isKinematic)
                {
                    //如果当前获取的速度小于上一个速度就摧毁绳子
                    if (prevVelocity.sqrMagnitude > GetComponent<Rigidbody2D>().velocity.sqrMagnitude)
                    {
                        Destroy(spring);
                        GetComponent<Rigidbody2D>().velocity = prevVelocity;
                    }
                    
                }

                // Velocity is sampled only after release, so the check above always compares
                // against the previous released frame.
                if (!clickedOn)
                {
                    prevVelocity = GetComponent<Rigidbody2D>().velocity;
                }

                LineRendererUpdate();
            }
        }
        if (isFollow)
        {
            MainCamera.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, MainCamera.transform.position.z);
        }
    }
    void OnMouseDown()
    {
        // With the spring off, Dragging can place the bird freely. Clearing SceneScale stops
        // CameraControl from panning while the bird is pulled.
        if (isReady && spring != null)
        {
            spring.enabled = false;
            clickedOn = true;
            CameraControl.SceneScale = false;
        }
    }

    void OnMouseUp()
    {
        if (isReady && spring != null)
        {
            spring.enabled = true;
            GetComponent<Rigidbody2D>().isKinematic = false;
            clickedOn = false;
            // For one second the band is collapsed between the two anchors every 0.1 s. Smoke
            // puffs every 0.15 s until the first collision.
            InvokeRepeating("ResetLineRender", 0f, 0.1f);
            Invoke("CancelResetLineRender", 1f);
            InvokeRepeating("DrawSmoke", 0f, 0.15f);
            CameraControl.SceneScale = true;
            isFollow = true;
        }
        else if (!isReady)
        {
            // Until initBird sets isReady, a click only sets the Animator's isJump flag.
            GetComponent<Animator>().SetBool("isJump", true);
        }
        
    }

    void Dragging()
    {
        

        if (isReady)
        {
            Vector3 mouseWorldPoint = MainCamera.ScreenToWorldPoint(Input.mousePosition);

            Vector2 catapultToMouse = mouseWorldPoint - catapult.position;

            // Beyond maxStretch the point is pulled back along the same direction. With maxStretch
            // 4 (16 squared), a mouse 5 units from the catapult puts the bird 4 units out.
            if (catapultToMouse.sqrMagnitude > maxStretchSqr)
            {
                rayToMouse.direction = catapultToMouse;
                mouseWorldPoint = rayToMouse.GetPoint(maxStretch);
            }

            // Next y is clamped. For x between -0.8 and 0.5, a point below -1 is raised to -0.5;
            // elsewhere y may go no lower than -2.57.
            if (mouseWorldPoint.x < 0.5 && mouseWorldPoint.x > -0.8)
            {
                if (mouseWorldPoint.y < -1)
                {
                    mouseWorldPoint.y = -0.5f;
                }
            }
            else if (mouseWorldPoint.y < -2.57)
            {
                mouseWorldPoint.y = -2.57f;
            }

            // Keeps the bird's own depth, because the converted point's z comes from the camera.
            mouseWorldPoint.z = transform.position.z;
            transform.position = mouseWorldPoint;

        }


    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Every collision stops the follow and the smoke, and schedules the burst-and-remove step
        // five seconds out.
        isFollow = false;
        Invoke("PlayParticle", 5f);
        CancelInvoke("DrawSmoke");
    }

    private void initBird()
    {
        // Sets isReady, which gates every drag and launch path. The catapult anchor is taken from
        // the spring's connected body.
        Destroy(GetComponent<Animator>());
        isReady = true;

        spring = GetComponent<SpringJoint2D>();
        catapult = spring.connectedBody.transform;

        LineRendererSetup();
        rayToMouse = new Ray(catapult.position, Vector3.zero);
        leftCatapultToProjectile = new Ray(catapultLineLeft.transform.position, Vector3.zero);

        maxStretchSqr = maxStretch * maxStretch;
        CircleCollider2D circle = GetComponent<Collider2D>() as CircleCollider2D;
        circleRadius = circle.radius;
    }
    void LineRendererSetup()
    {
        catapultLineLeft.SetPosition(0, catapultLineLeft.transform.position);
        catapultLineRight.SetPosition(0, catapultLineRight.transform.position);

        catapultLineLeft.sortingLayerName = "Foreground";
        catapultLineRight.sortingLayerName = "Foreground";

        catapultLineLeft.sortingOrder = 3;
        catapultLineRight.sortingOrder = 1;
    }
    void LineRendererUpdate()
    {
        Vector2 catapultToProjectile = transform.position - catapultLineLeft.transform.position;

        leftCatapultToProjectile.direction = catapultToProjectile;
        // The band ends one radius past the bird's centre, along the line from the left anchor, so
        // it wraps behind the bird.
        Vector3 holdPoint = leftCatapultToProjectile.GetPoint(catapultToProjectile.magnitude + circleRadius);


        catapultLineLeft.SetPosition(1, holdPoint);
        catapultLineRight.SetPosition(1, holdPoint);

        float dis = Vector3.Distance(gameObject.transform.position,catapultLineRight.transform.position);
        // The band thins with distance from the right anchor and is clamped to 0.15–0.3. At 1 unit
        // the width is 0.4, cut to 0.3; at 3 units it is 0.2; at 4 units it is 0.1, raised to
        // 0.15.
        float width = 0.5f - dis/10;
        if (width>0.3)
        {
            width = 0.3f;
        }
        if(width<0.15){
            width = 0.15f;
        }
        catapultLineLeft.SetWidth(width,width);
        catapultLineRight.SetWidth(width,width);
    }

    void ResetLineRender(){
        catapultLineLeft.SetPosition(0, catapultLineLeft.transform.position);
        catapultLineRight.SetPosition(0, catapultLineRight.transform.position);
        // Each line ends at the opposite anchor, so both lie straight between the anchors.
        catapultLineRight.SetPosition(1, catapultLineLeft.transform.position);
        catapultLineLeft.SetPosition(1, catapultLineRight.transform.position);
    }
    void CancelResetLineRender(){
        CancelInvoke("ResetLineRender");
    }

    void DrawSmoke(){
        // Alternates smoke1 and smoke2 on successive calls.
        if (smokeIndex == 0)
        {
            smokeIndex = 1;
            Instantiate(smoke1, gameObject.transform.position, Quaternion.identity);
        }
        else
        {
            smokeIndex = 0;
            Instantiate(smoke2, gameObject.transform.position, Quaternion.identity);
        }
    }

    void PlayParticle(){
        // The bird is hidden and stops colliding before the burst, and the object is destroyed
        // half a second later.
        GetComponent<CircleCollider2D>().enabled = false;
        GetComponent<SpriteRenderer>().enabled = false;
        GetComponent<ParticleSystem>().Play();
        Invoke("destroySelf", 0.5f);
    }

    void destroySelf() {
        Destroy(gameObject);
    }
}
