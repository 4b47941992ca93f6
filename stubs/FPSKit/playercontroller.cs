// Replacement for the first-person kit's player controller: movement, running, health and death.
using UnityEngine;

public class playercontroller : MonoBehaviour
{
    public float walkspeed = 4f;
    public float runspeed = 7f;
    public float maxhealth = 100f;
    public float health = 100f;
    public Transform Deadplayer;
    public bool running;
    public bool canclimb = true;
    private CharacterController _controller;
    private bool _dead;

    void Awake()
    {
        _controller = GetComponent<CharacterController>();
    }

    void Start()
    {
        ShowHealth();
    }

    /// Moves with the Horizontal and Vertical axes; runs while "Run" is held.
    void Update()
    {
        running = Input.GetButton("Run");
        var move = transform.right * Input.GetAxis("Horizontal") + transform.forward * Input.GetAxis("Vertical");
        move.y = 0;
        if (move == Vector3.zero) return;
        _controller.Move(Vector3.ClampMagnitude(move, 1f) * (running ? runspeed : walkspeed) * Time.deltaTime);
    }

    /// A zombie's attack hurts the player by the same share of health as it hurts an AI ally.
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("DamageZombie")) Damage(0.4f * maxhealth);
    }

    public void Damage(float damage)
    {
        if (_dead) return;
        health = Mathf.Max(0, health - damage);
        ShowHealth();
        if (health <= 0) KillPlayer();
    }

    /// Once: the dead body takes the player's place and the player is gone.
    public void KillPlayer()
    {
        if (_dead) return;
        _dead = true;
        health = 0;
        ShowHealth();
        Instantiate(Deadplayer, transform.position, transform.rotation);
        Destroy(transform.root.gameObject);
    }

    void ShowHealth()
    {
        var gui = GameManagerScript.GetGUIManager();
        if (!gui) return;
        foreach (var t in gui.healthText) t.SetText(Mathf.CeilToInt(health).ToString());
        var color = Color.Lerp(Color.red, Color.white, health / maxhealth);
        if (gui.healthColorImage) gui.healthColorImage.color = color;
        if (gui.healthColorImage2) gui.healthColorImage2.color = color;
    }
}
