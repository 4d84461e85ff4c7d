/*
 * Builds a brick level from a text resource. GetLevel calls LoadLevel, which parses the header
 * into the limit and star-target fields and the grid rows into a 14 by 10 matrix, and then calls
 * CreateLevel, which turns each non-empty cell into a brick under parentBrick, sized so ten
 * columns span the camera width. SetBlockMaterial maps a cell code to a score and brick type, and
 * GenerateBomb adds bombs at runtime. The matrix is state shared between loading and building, so
 * CreateLevel relies on an earlier LoadLevel, and isReady is set only after both have run.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using DG.Tweening;

public class LevelsManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; a later instance returns before assigning it or
    /// allocating its own matrix.
    /// </summary>
    public static LevelsManager Instance { get; set; }
    [HideInInspector]
    public int TargetStar1; [HideInInspector]
    public int TargetStar2; [HideInInspector]
    public int TargetStar3; [HideInInspector]
    public int LimitLevel;  [HideInInspector]
    public int LevelNumber;
    /// <summary>
    /// Every created brick and generated bomb is appended here; nothing in this class removes
    /// entries.
    /// </summary>
    public List<GameObject> Bricks = new List<GameObject>();
    public GameObject brick;
    public GameObject bomb;

    public GameObject parentBrick;
    public Material[] Materials;

    public float startY;
    public float startX;

    public TextAsset itemsDB;
    /// <summary>
    /// Count of loaded cells that are neither 0, 20 nor 99; CreateLevel resets it to zero before
    /// counting.
    /// </summary>
    public int SumBricks;
    public bool isReady;

    /// <summary>
    /// Grid of cell codes filled by LoadLevel and read by CreateLevel; row 0 is the first grid line
    /// of the file and is placed at the top.
    /// </summary>
    private float[,] matrix;
    private const int ROW = 14, COL = 10;

    [SerializeField] private ObjectPool _brickExplodePool;
    [SerializeField]private bool doAnimationCreateBrick = true;
    /// <summary>
    /// Fraction of the camera width used as the gap between neighbouring bricks; it is also
    /// subtracted from each brick's share so a row still fills the screen.
    /// </summary>
    [Range(0f,0.008f)] [SerializeField] private float DistanceBrickSpace= 0.004f;

    // Use this for initialization
    private void Awake()
    {
        if (Instance != null) return;
        Instance = this;

        matrix = new float[ROW, COL];

        ZeroMat();

        isReady = false;
    }
    /// <summary>
    /// Each threshold is tested on its own, so with targets 100, 200 and 300 and a score of 250 the
    /// result is 2.
    /// </summary>
    public int GetStarsLevel()
    {
        var count = 0;

        if (GameManager.Instance.Score >= TargetStar1)
            count++;
        if (GameManager.Instance.Score >= TargetStar2)
            count++;
        if (GameManager.Instance.Score >= TargetStar3)
            count++;
        return count;
    }

    public void UpdateTriggers()
    {

    }

    /// <summary>
    /// The level count is the number of text assets in the Levels resources folder.
    /// </summary>
    public int GetMaxLevel()
    {
        TextAsset[] itemStates = Resources.LoadAll<TextAsset>("Levels/");
        return itemStates.Length;
    }

    public void GetLevel (int level)
    {
        LoadLevel(level);
        CreateLevel();

        isReady = true;
    }

    private void LoadLevel (int level)
    {
        // Level 0 is treated as level 1.
        if (level == 0) level = 1;

        itemsDB = Resources.Load("Levels/" + level) as TextAsset;

        string filecontent = itemsDB.text;
        // Empty lines are dropped, so blank lines do not shift the header positions.
        string[] fileLines = filecontent.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        if (string.IsNullOrEmpty(fileLines.ToString()))
        {
            fileLines = File.ReadAllLines(Application.dataPath + "/Resouces/Levels/" + (level - 1) + ".txt");
        }
        // i counts grid rows separately from j because the first five lines are header.
        int i = 0;
        for (int j = 0; j < fileLines.Length; j++)
        {
            string[] chars = fileLines[j].Split(' ');
            if (j == 0){int.TryParse(fileLines[j], out LevelNumber); }
            else if (j == 1){int.TryParse(fileLines[j], out LimitLevel);}
            else if (j == 2){int.TryParse(fileLines[j], out TargetStar1);}
            else if (j == 3){int.TryParse(fileLines[j], out TargetStar2);}
            else if (j == 4){int.TryParse(fileLines[j], out TargetStar3);}
            else 
            {
                // Only the first COL tokens are read, so each grid line needs at least ten tokens;
                // extra tokens are ignored.
                for (int k = 0; k < COL; k++)
                {
                    
                    float.TryParse(chars[k], out matrix[i, k]);
                }
                i++;

            }
        }
        LevelNumber = level;

        // The limit is stored only when positive and different, so the map screen can show it
        // without loading the file.
        if (PlayerPrefs.GetInt("TargetLevel" + level) != LimitLevel)
            if (LimitLevel > 0)
                PlayerPrefs.SetInt("TargetLevel" + level,LimitLevel);


    }

    public void CreateLevel()
    {
        float x = 0.0f;
        float y = 0.0f;

        if (SumBricks > 0) SumBricks = 0;

        // With orthographic size 5 on a 1080 by 1920 screen this gives a width of 5.625 and a
        // height of 10.
        float camera_width = (float) (Camera.main.orthographicSize * 2.0 * Screen.width / Screen.height);
        float camera_height = (float) (Camera.main.orthographicSize * 2.0);


        // The grid starts 0.325 of the camera height above centre (3.25 in that example) and at
        // the left edge.
        startY = camera_height * 0.65f / 2.0f;
        float width = camera_width;
        startX = -camera_width / 2.0f;

        float localDistanceBrick = width * DistanceBrickSpace;

        // Each brick takes width*(0.1-gap) and each gap width*gap, together a tenth of the width,
        // so ten columns span it exactly: 0.54 plus 0.0225 per column at a width of 5.625.
        width *= 0.1f - DistanceBrickSpace;

        // The prefab's own scale is changed, so each instance is created at this 2:1 size.
        brick.transform.localScale = new Vector2(width, width / 2);

        // Starting at minus half a brick leaves y, after the first row step, at half a brick plus
        // one gap below startY, the centre of the top row.
        y -= brick.transform.localScale.y / 2;
        float delay = 0.5f;
        for (int i = 0; i < ROW; ++i)
        {
            // With this offset the centre of column j lands at startX plus (j+0.5) times brick
            // width plus gap.
            x = -brick.transform.localScale.x / 2;
            x -= localDistanceBrick/2;
            y += brick.transform.localScale.y + localDistanceBrick;

            for (int j = 0; j < COL; ++j)
            {
                x += brick.transform.localScale.x + localDistanceBrick;

                // Codes 0 and 99 create nothing, and code 20 creates a brick that SumBricks does
                // not count.
                if (matrix[i, j] != 20 && matrix[i, j] != 99 && matrix[i,j] != 0) 
                {
                    SumBricks ++;
                }

                if (matrix[i,j] != 99 && matrix[i,j] != 0)
                {
                    Vector3 position = new Vector3(startX + x, startY - y);

                    // A negative code builds the brick for its absolute value and then calls
                    // SetFader on it.
                    int matX = (int) matrix[i,j];

                    GameObject newBrick = Instantiate(GetPrefab(Mathf.Abs(matX)), position, Quaternion.identity);

                    SetBlockMaterial(newBrick, Mathf.Abs(matX));

                    newBrick.transform.SetParent(parentBrick.transform);
                    newBrick.tag = "Brick";
                    if(matX < 0)
                        newBrick.GetComponent<BlockSimple>().SetFader();
                   Bricks.Add(newBrick);
                   
                   // Bricks grow from zero scale, each starting 6 ms after the previous one, so
                   // the third starts at 0.512 seconds.
                   if (doAnimationCreateBrick)
                    {
                        var scale = newBrick.transform.localScale;
                        newBrick.transform.DOScale(0f, 0f);
                        newBrick.transform.DOScale(scale, 0.5f).SetDelay(delay);
                        delay += 0.006f;
                    }
                }
            }

        }

        // Moves the grid vertically according to camera width: 0.45 at a width of 5.46 and 0.4335
        // at 5.625.
        parentBrick.transform.localPosition = new Vector3(parentBrick.transform.localPosition.x, 0.45f + (5.46f - camera_width) *0.1f, parentBrick.transform.localPosition.z);
    }

    /// <summary>
    /// pos is applied as a local position after parenting, so it is in parentBrick space; the bomb
    /// joins Bricks without changing SumBricks.
    /// </summary>
    public void GenerateBomb (Vector2 pos, Vector2 scale)
    {
        GameObject bombBrick = Instantiate(bomb, pos, Quaternion.identity);
        SetBlockMaterial(bombBrick, 24);
        bombBrick.transform.SetParent(parentBrick.transform);

        bombBrick.transform.localPosition = pos;

        bombBrick.transform.localScale = scale;

        bombBrick.tag = "Brick";

        Bricks.Add(bombBrick);
    }

    /// <summary>
    /// Only code 24 uses the bomb prefab; every other code uses the brick prefab.
    /// </summary>
    private GameObject GetPrefab (int index)
    {
        if (index == 24) return bomb;
        return brick;
    }

    /// <summary>
    /// Codes 20 to 24 set both score and type, codes 10 to 15 set only the type and keep the
    /// prefab's ScoreBrick, and any other code changes nothing.
    /// </summary>
    public void SetBlockMaterial(GameObject block, int index)
    {
        BlockBase blk = block.GetComponent<BlockBase>();

        switch (index)
        {
            case 24:
                blk.ScoreBrick = 250;
                blk.CurrentType = BlockBase.TypeBrick.bomb;
                break;
            case 23:
                blk.ScoreBrick = 200;
                blk.CurrentType = BlockBase.TypeBrick.gold;
                break;
            case 22:
                blk.ScoreBrick = 100;
                blk.CurrentType = BlockBase.TypeBrick.silver;
                break;
            case 21:
                blk.ScoreBrick = 50;
                blk.CurrentType = BlockBase.TypeBrick.bronze;
                break;
            case 20:
                blk.ScoreBrick = 10;
                blk.CurrentType = BlockBase.TypeBrick.block;
                break;
            case 10:
                blk.CurrentType = BlockBase.TypeBrick.blue;
                break;
            case 11:
                blk.CurrentType = BlockBase.TypeBrick.green;
                break;
            case 12:
                blk.CurrentType = BlockBase.TypeBrick.white;
                break;
            case 13:
                blk.CurrentType = BlockBase.TypeBrick.purple;
                break;
            case 14:
                blk.CurrentType = BlockBase.TypeBrick.red;
                break;
            case 15:
                blk.CurrentType = BlockBase.TypeBrick.yellow;
                break;
        }
    }

    private void ZeroMat ()
    {
        for (int i = 0; i < ROW; ++i) {
            for (int j = 0; j < COL; ++j) {
                matrix[i,j] = 0.0f;
            }
        }
    }

    public int GetDataLevel(int level)
    {
        itemsDB = Resources.Load("Levels/" + level) as TextAsset;

        string filecontent = itemsDB.text;
        string[] fileLines = filecontent.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        if (string.IsNullOrEmpty(fileLines.ToString()))
        {
            fileLines = File.ReadAllLines(Application.dataPath + "/Resouces/Levels/" + (level - 1) + ".txt");
        }


        int limit;
        int.TryParse(fileLines[1], out limit);


        return limit;

    }
}
