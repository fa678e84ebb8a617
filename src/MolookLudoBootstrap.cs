using UnityEngine;

/// <summary>
/// The start. No scene is written, so the engine runs Boot once it has loaded, and the world is
/// built from code: the camera, a light and the board, then the server client and the screen flow
/// on this object.
/// </summary>
public sealed class MolookLudoBootstrap : MonoBehaviour
{
    // One board square, in world units. The board is 15 squares across, centred on BoardRoot.
    private const float Cell = .6f;

    public Transform BoardRoot { get; private set; }
    public Camera MainCamera { get; private set; }
    public Material[] SeatMaterials { get; private set; }

    [RuntimeInitializeOnLoadMethod]
    private static void Boot()
    {
        new GameObject("Molook Ludo").AddComponent<MolookLudoBootstrap>().Build();
    }

    private void Build()
    {
        MainCamera = new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("Royal Sun").AddComponent<Light>().transform.rotation = Quaternion.Euler(50f, -30f, 0f);
        SeatMaterials = new[]
        {
            Mat(new Color(.78f, .08f, .09f)), Mat(new Color(.04f, .58f, .24f)),
            Mat(new Color(.98f, .78f, .06f)), Mat(new Color(.06f, .30f, .78f))
        };
        BuildBoard();
        gameObject.AddComponent<LudoApiClient>();
        gameObject.AddComponent<MolookScreenFlow>().Initialize(this);
    }

    private static Material Mat(Color c) { return new Material(Shader.Find("Standard")) { color = c }; }

    /// <summary>
    /// Squares are laid where PiecePosition puts the pieces, so board and pawns always agree: each
    /// seat's first 13 loop squares (together the whole loop), its start square and home lane in its
    /// colour, and its four yard spots.
    /// </summary>
    private void BuildBoard()
    {
        BoardRoot = new GameObject("Ludo Board").transform;
        Square(Vector3.zero, 15.4f, .2f, Mat(new Color(.15f, .11f, .22f)));
        var white = Mat(new Color(.93f, .91f, .86f));
        for (int seat = 0; seat < 4; seat++)
        {
            for (int progress = 0; progress <= 56; progress++)
                if (progress < 13 || progress > 50)
                    Square(PiecePosition(seat, 0, progress), .92f, .06f, progress == 0 || progress > 50 ? SeatMaterials[seat] : white);
            for (int piece = 0; piece < 4; piece++) Square(PiecePosition(seat, piece, -1), 1.4f, .06f, SeatMaterials[seat]);
        }
    }

    private void Square(Vector3 top, float size, float height, Material m)
    {
        var g = GameObject.CreatePrimitive(PrimitiveType.Cube);
        g.name = "Board Square";
        g.transform.SetParent(BoardRoot, false);
        g.transform.localScale = new Vector3(size * Cell, height, size * Cell);
        g.transform.position = new Vector3(top.x, BoardRoot.position.y - height * .5f, top.z);
        g.GetComponent<Renderer>().material = m;
    }

    /// <summary>
    /// Where a piece of a seat stands: progress -1 is its yard spot, 0..50 the loop counted from
    /// the seat's start square, 51..55 its home lane and 56 home. Seat 0's quarter of the loop is
    /// written out once; every other square is such a square turned a quarter about the centre for
    /// each seat and each 13 squares walked.
    /// </summary>
    public Vector3 PiecePosition(int seat, int piece, int progress)
    {
        float x, z;
        int turns = seat;
        if (progress < 0)
        {
            x = -5.5f + 2f * (piece % 2);
            z = -5.5f + 2f * (piece / 2);
        }
        else if (progress <= 50)
        {
            int i = progress % 13;
            turns += progress / 13;
            x = i < 5 ? i - 6 : i < 11 ? -1 : i - 11;
            z = i < 5 ? -1 : i < 11 ? 3 - i : -7;
        }
        else
        {
            x = progress - 57;
            z = 0;
        }
        for (int t = 0; t < turns % 4; t++)
        {
            float old = x;
            x = -z;
            z = old;
        }
        return BoardRoot.position + new Vector3(x * Cell, .3f, z * Cell);
    }
}
