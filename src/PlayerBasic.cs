/*
 * Spawns a networked player at a random spot and moves and turns it from keyboard axes, on the
 * owning instance only. Its lobby name lives in a network variable that every instance copies to
 * its label each frame. The owner writes it directly when it is the server, and otherwise through
 * a server RPC.
 */
using System.Xml.Serialization;
using TMPro;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

public class PlayerBasic : NetworkBehaviour
{
    public uiMain main;
    [SerializeField] private float movementSpeed = 7f;
    [SerializeField] private float rotationSpeed = 500f;
    [SerializeField] private float positionRange = 5f;
    private Animator animator;
    public TMP_Text label;
    public NetworkVariable<FixedString128Bytes> playerNameFromLobby;

    void Awake() {
        if(main == null) {
            main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        }
    }

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    public override void OnNetworkSpawn() 
    {
        // X and Z fall within plus or minus positionRange, and the height starts at 10.
        transform.position = new Vector3(Random.RandomRange(positionRange, -positionRange), 10f, Random.RandomRange(positionRange, -positionRange));
        if (IsOwner)
        {
            if(IsServer) {
                playerNameFromLobby.Value = PlayerPrefs.GetString("playerNameFromLobby");
            } else {
                SetNameServerRpc(PlayerPrefs.GetString("playerNameFromLobby"));
            }
        }
    }

    [ServerRpc]
    public void SetNameServerRpc(string name) {
        playerNameFromLobby.Value = name;
    }

    void Update()
    {
        label.text = playerNameFromLobby.Value.ToString();

        if (!IsOwner) return;

        var h = Input.GetAxis("Horizontal");
        var v = Input.GetAxis("Vertical");
        Vector3 pos = new Vector3(h, 0, v);
        // Diagonal input such as (1,0,1) would have a length of about 1.41. Normalizing brings it
        // to 1, so diagonal movement is no faster and the run value is either 0 or 1.
        pos.Normalize();
        transform.Translate(pos*movementSpeed*Time.deltaTime, Space.World);

        // Skips zero input, where LookRotation has no direction to face.
        if(pos != Vector3.zero) {
            Quaternion rotation = Quaternion.LookRotation(pos, Vector3.up);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, rotation, rotationSpeed*Time.deltaTime);
        }

        animator.SetFloat("run", pos.magnitude);
    }
}
