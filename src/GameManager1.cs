/*
 * Runs a sliding-tile puzzle on a size-by-size grid inside gameTransform, whose local square from
 * -1 to 1 holds the board. Start loads the saved settings, cuts a custom or default texture into
 * pieces, hides the bottom-right piece as the gap and scrambles with random legal slides. Each
 * mouse press goes from CheckClick through CheckWhatTileClicked and ClickTile to MoveRow or
 * MoveCol, which swap pieces pairwise while emptyLocation follows the gap. A piece's name is its
 * home index, so CheckWin compares names with slots; a win stops the timer and stores a best time
 * per size in PlayerPrefs.
 */
using UnityEngine;

public class GameManager1 : MonoBehaviour
{
    [SerializeField] private Camera mainCamera;
    [SerializeField] Transform gameTransform;
    [SerializeField] Transform piecePrefab;
    [SerializeField] Timer timer;
    [SerializeField] private Material tileMaterial; // Materiał dla kafelków

    [SerializeField] private Texture2D tileTextureDef;

    [SerializeField] int size;

    [SerializeField] float gap;

    private bool showNumbers = true;
    /// <summary>
    /// Indexed [row, col] with row 0 at the top; entries move as tiles slide.
    /// </summary>
    Transform[,] boardPieces;
    /// <summary>
    /// x is the row and y the column, the order ClickTile uses.
    /// </summary>
    Vector2 emptyLocation;
    private bool isFirstClickMade;
    private bool gameRunning;
    Texture2D texture;
    Sprite sprite;

    void CreateBoard()
    {
        float width = 1f / size;
        boardPieces = new Transform[size, size];

        // Use default texture if no custom texture is loaded
        Texture2D currentTexture = texture != null ? texture : tileTextureDef;

        // Adjust calculations to account for empty space caused by unequal texture dimensions
        int sectionWidth = currentTexture.width / size;
        int sectionHeight = currentTexture.height / size;
        float pixelsPerUnit = CalculatePixelsPerUnit(sectionWidth, sectionHeight, width);

        for (int row = 0; row < size; row++)
        {
            for (int col = 0; col < size; col++)
            {
                Transform piece = Instantiate(piecePrefab, gameTransform);
                // Cell centres, each cell 2*width across: with size 3, column 0 sits at x -2/3,
                // column 2 at 2/3, and row 0 at y 2/3, the top.
                piece.localPosition = new Vector3(-1 + (width * col) * 2 + width, 1 - (width * row) * 2 - width, 0);
                piece.localScale = new Vector3(((2 * width) - gap), ((2 * width) - gap), 1);
                // The 0-based home index that CheckWin checks; the number shown on the tile is one
                // higher.
                piece.name = $"{(row * size) + col}";

                int pixelX = col * sectionWidth;
                // Texture rows count from the bottom, so row 0 takes the top slice: size 3 and a
                // 300-pixel-high texture start row 0 at pixel 200.
                int pixelY = (size - 1 - row) * sectionHeight;

                Rect rect = new Rect(pixelX, pixelY, sectionWidth, sectionHeight);
                // With 100-pixel sections and size 3, pixelsPerUnit is 300, divided by size gives
                // 100, so the sprite spans one local unit and localScale sets its final size.
                Sprite sprite = Sprite.Create(currentTexture, rect, new Vector2(0.5f, 0.5f), pixelsPerUnit / size);

                SpriteRenderer spriteRenderer = piece.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.sprite = sprite;
                }

                // Ensure TileNumber script is present in the hierarchy of the GameObject
                TileNumber tileNumber = piece.GetComponentInChildren<TileNumber>();
                if (tileNumber != null)
                {
                    // Calculate unique number for the tile
                    int tileNumberValue = (row * size) + col + 1;
                    tileNumber.SetNumber(showNumbers ? tileNumberValue.ToString() : "");
                }

                boardPieces[row, col] = piece;
                // The bottom-right piece is hidden to form the gap; it stays in boardPieces and
                // moves with every slide.
                if (row == size - 1 && col == size - 1)
                {
                    emptyLocation = new Vector2(size - 1, size - 1);
                    piece.gameObject.SetActive(false);
                    if (size > 9)
                    {
                        tileNumber.SetNumber(":)");
                    }
                }
            }
        }
    }

    // Helper method to calculate pixels per unit based on provided image size and piece width
    private float CalculatePixelsPerUnit(float sectionWidth, float sectionHeight, float width)
    {
        // The larger side spans exactly one unit after CreateBoard divides by size; a shorter side
        // comes out narrower.
        float maxSize = Mathf.Max(sectionWidth, sectionHeight);
        return maxSize / width;
    }



    private void Start()
    {
        // Must run first, since size and texture feed CreateBoard.
        LoadSettings();
        timer.ResetTimer();
        CreateBoard();
        // Depends on emptyLocation, which CreateBoard sets.
        Shuffle();
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

    private void Update()
    {
        CheckClick();
    }

    private void CheckClick()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // The first press inside the board starts the game, and that same press then moves a
            // tile because gameRunning is already true.
            if (!gameRunning && !isFirstClickMade) {
                GameOn();
            }
            if (gameRunning) {
                CheckWhatTileClicked(mainCamera.ScreenToWorldPoint(Input.mousePosition));
            }
            if (CheckWin()) {
                GameEnd();
            } 
        }
    }
    void GameOn() {
        Vector3 clickPosition = gameTransform.InverseTransformPoint(
                    mainCamera.ScreenToWorldPoint(Input.mousePosition));
        
        // Sprawdź, czy kliknięcie jest w obszarze planszy
        if (clickPosition.x > -1 && clickPosition.y > -1 && clickPosition.x < 1 && clickPosition.y < 1) {
            timer.ResetTimer();
            timer.StartTimer();
            gameRunning = true;
            isFirstClickMade = true;
        }
    }
    void GameEnd() {
        timer.StopTimer();
        SaveBestTime(size, timer.GetTime());
        // Shows the hidden bottom-right piece to complete the picture.
        boardPieces[size - 1, size - 1].gameObject.SetActive(true);
        Debug.Log("WIN!!!");
        gameRunning = false;
    }
    /// <summary>
    /// The key BestTime_ plus the size is the one ScoresManager reads; the float.MaxValue default
    /// lets any first time be saved.
    /// </summary>
    public void SaveBestTime(int boardSize, float currentTime)
    {
        string key = $"BestTime_{boardSize}";
        float storedTime = PlayerPrefs.GetFloat(key, float.MaxValue);

        if (currentTime < storedTime)
        {
            PlayerPrefs.SetFloat(key, currentTime);
            PlayerPrefs.Save();
        }
    }

    void CheckWhatTileClicked(Vector3 clickPosition) {
        float width = 2f / size;

        Vector3 localToGameTransform = gameTransform.InverseTransformPoint(clickPosition);

        // Flipping y makes rows count down from the top, and the shift moves -1..1 to 0..2.
        // Example: size 3 gives width 2/3; local (0.5, 0.9) becomes (1.5, 0.1), so column 2, row
        // 0.
        localToGameTransform.y *= -1f;

        // Przesunięcie środka game na lewo dolna (bez tego nie działa)
        localToGameTransform += new Vector3(1.0f, 1.0f, 0);

        int col = Mathf.FloorToInt(localToGameTransform.x / width);
        int row = Mathf.FloorToInt(localToGameTransform.y / width);

        
        Vector2 clickedTile = new Vector2(row, col);
        ClickTile(clickedTile);
    }

    void ClickTile(Vector2 clickedTile)
    {
        
        // Clicks off the grid, on the gap, or on a tile sharing neither row nor column with the
        // gap do nothing.
        if (clickedTile.x >= 0 && clickedTile.y >= 0 && clickedTile.x < size && clickedTile.y < size)
        {
            // same kolumny
            if (clickedTile.x == emptyLocation.x && clickedTile.y != emptyLocation.y)
            {
                MoveCol(clickedTile);
            }
            // same rzedy
            else if (clickedTile.y == emptyLocation.y && clickedTile.x != emptyLocation.x)
            {
                MoveRow(clickedTile);
            }
        }
    }

    /// <summary>
    /// Walks the gap one cell at a time toward the clicked row, so every tile between shifts one
    /// step toward the old gap. Example: gap at row 0, click at row 2: swaps rows 0-1, then 1-2,
    /// leaving the gap at row 2.
    /// </summary>
    void MoveRow(Vector2 tile)
    {
        int col = (int)tile.y;
        int step;
        if (tile.x < emptyLocation.x)
            step = -1;
        else
            step = 1;

        for (int i = (int)emptyLocation.x; i != (int)tile.x; i += step)
        {
            ChangeTiles(i, col, i + step, col);
        }
        emptyLocation = tile;
    }

    /// <summary>
    /// Same walk as MoveRow, stepping the column index within the row.
    /// </summary>
    void MoveCol(Vector2 tile)
    {
        int row = (int)tile.x;
        int step;
        if (tile.y < emptyLocation.y)
            step = -1;
        else
            step = 1;

        for (int i = (int)emptyLocation.y; i != (int)tile.y; i += step)
        {
            ChangeTiles(row, i, row, i + step);
        }
        emptyLocation = tile;
    }

    /// <summary>
    /// After the slots swap, swapping localPositions puts each piece at the screen spot of its new
    /// slot.
    /// </summary>
    void ChangeTiles(int row, int col, int row2, int col2)
    {
        (boardPieces[row, col], boardPieces[row2, col2]) = (boardPieces[row2, col2], boardPieces[row, col]);
        (boardPieces[row, col].localPosition, boardPieces[row2, col2].localPosition) = (boardPieces[row2, col2].localPosition, boardPieces[row, col].localPosition);
    }

    
    bool CheckWin()
    {
        for (int row = 0; row < size; row++)
            for (int col = 0; col < size; col++)
                if (boardPieces[row, col].name != $"{(row * size) + col}")
                    return false;
        return true;
    }

    /// <summary>
    /// Only legal slides are applied, so the board stays solvable. It counts size to the fourth
    /// times two accepted picks (162 for size 3), rejecting one that repeats the previous pick or
    /// shares neither row nor column with the gap.
    /// </summary>
    void Shuffle()
    {
        int shuffleTimes = 0;
        Vector2 previousTile = new Vector2(0, 0);
        while (shuffleTimes < (size * size * size * size * 2))
        {
            Vector2 tile = new Vector2(Random.Range(0, size), Random.Range(0, size));
            if (tile == previousTile || (tile.x != emptyLocation.x && tile.y != emptyLocation.y))
                continue;
            previousTile = tile;
            ClickTile(tile);
            shuffleTimes++;
        }
    }



    private void LoadSettings()
    {
        // Without saved settings: a 3-by-3 board with numbers shown.
        size = PlayerPrefs.GetInt("BoardSize", 3);
        showNumbers = PlayerPrefs.GetInt("ShowNumbers", 1) == 1;

        string texturePath = PlayerPrefs.GetString("TexturePath", "");
        if (!string.IsNullOrEmpty(texturePath))
        {
            texture = LoadTextureFromFile(texturePath);
        }
        else
        {
            texture = null;
        }
    }

    /// <summary>
    /// Returns null for a missing file or unreadable image, which sends CreateBoard to
    /// tileTextureDef.
    /// </summary>
    Texture2D LoadTextureFromFile(string filePath)
    {
        if (System.IO.File.Exists(filePath))
        {
            byte[] fileData = System.IO.File.ReadAllBytes(filePath);
            Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            // A file that is no image falls back to the default texture, as a missing one does.
            if (!tex.LoadImage(fileData))
            {
                return null;
            }

            // A non-square image is stretched by nearest sampling to a square of its larger side,
            // so 400 by 200 becomes 400 by 400 with each source row used twice.
            if (tex.width != tex.height)
            {
                int maxSize = Mathf.Max(tex.width, tex.height);
                Texture2D resizedTexture = new Texture2D(maxSize, maxSize, TextureFormat.RGBA32, false);
                resizedTexture.filterMode = FilterMode.Bilinear;
                resizedTexture.wrapMode = TextureWrapMode.Clamp;

                for (int y = 0; y < resizedTexture.height; y++)
                {
                    for (int x = 0; x < resizedTexture.width; x++)
                    {
                        int sourceX = Mathf.Clamp((x * tex.width) / resizedTexture.width, 0, tex.width - 1);
                        int sourceY = Mathf.Clamp((y * tex.height) / resizedTexture.height, 0, tex.height - 1);
                        resizedTexture.SetPixel(x, y, tex.GetPixel(sourceX, sourceY));
                    }
                }

                resizedTexture.Apply();
                return resizedTexture;
            }

            tex.filterMode = FilterMode.Bilinear;
            tex.wrapMode = TextureWrapMode.Clamp;
            tex.LoadImage(fileData);
            return tex;
        }
        else
        {
            return null;
        }
    }


}
