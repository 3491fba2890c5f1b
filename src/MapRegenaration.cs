/*
 * Builds the road for a level from a list of PlayerState steps. It walks the steps in time order
 * and computes each step's world point from the current direction and speed. It places straight or
 * small pieces for NORMAL steps and jump borders at turns, then hands the annotated states to the
 * player. Each Build destroys the pieces left by the previous one.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapRegenaration : MonoBehaviour
{
    public static MapRegenaration instance;

    public PlayerController player;
    public MapPrefab[] mapPrefabs;

    List<GameObject> pieces = new List<GameObject>();

    void Awake()
    {
        instance = this;
    }

    public void Build(List<PlayerState> states)
    {
        foreach (GameObject piece in pieces)
        {
            Destroy(piece);
        }
        pieces.Clear();

        MapPrefab map = mapPrefabs[GameUIManager.UserData.currentMap];
        map.Load();
        // Loaded from the map's resource folder before any piece is created.
        MapChild.jumpEndSprites = Resources.Load<Sprite>(map.path + "/jump_end");
        MapChild.smallStartSprites = Resources.Load<Sprite>(map.path + "/small_start");
        MapChild.smallEndSprites = Resources.Load<Sprite>(map.path + "/small_end");

        // Uses the same factor of 60 as PlayerController, so pieces line up with the player's
        // movement.
        float speed = GameUIManager.curTrack.speed * 60f;
        Vector3 point = Vector3.zero;
        Vector3 velocity = PlayerState.GetVelocity((int)MapType.UP);
        float rotate = PlayerState.GetRotate((int)MapType.UP);
        float atTime = 0;
        float gap = 0;

        for (int i = 0; i < states.Count; i++)
        {
            PlayerState state = states[i];
            state.index = i;
            // Each point is the previous point moved along the current direction for the elapsed
            // time. The index and point are written into the state for PlayerController.
            state.point = point + velocity * speed * (state.atTime - atTime);

            if (state.mapType == MapType.NORMAL)
            {
                // A jump leaves gap set, so the next straight piece starts gap further along the
                // new direction and is gap shorter. This leaves room for the jump border.
                float size = Vector3.Distance(point, state.point) - gap;
                Transform piece;
                if (state.isSmall)
                {
                    MapCorner corner = Instantiate(map.cornerPrefab, transform);
                    corner.SetSize(size);
                    piece = corner.transform;
                }
                else
                {
                    MapChild child = Instantiate(map.childPrefab, transform);
                    child.SetSize(size);
                    piece = child.transform;
                }
                Place(piece, point + velocity * gap, rotate);
                gap = 0;
            }
            else
            {
                // Turn steps change direction for the following segments. When isJump is set, the
                // step also places a border of jumpDistance at the turn point.
                if (state.isJump)
                {
                    gap = MidiToGame.jumpDistance;
                    MapJumpBorder jump = Instantiate(map.jumpPrefab, transform);
                    jump.SetSize(gap);
                    Place(jump.transform, state.point, rotate);
                }
                velocity = state.GetVelocity();
                rotate = state.GetRotate();
            }

            point = state.point;
            atTime = state.atTime;
        }

        // Called last so the player receives states whose points are already filled in.
        player.SetRoad(states);
    }

    /// <summary>
    /// Pieces are rotated by 90 - rotate and recorded so the next Build can destroy them.
    /// </summary>
    void Place(Transform piece, Vector3 position, float rotate)
    {
        piece.localPosition = position;
        piece.SetRotation2D(90f - rotate, Space.Self);
        piece.gameObject.SetActive(true);
        pieces.Add(piece.gameObject);
    }
}
