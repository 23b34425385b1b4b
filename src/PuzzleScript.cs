/*
 * Turns the selected level image into a jigsaw puzzle when the scene starts, then runs
 * drag-and-drop play until every piece is placed. Start picks the grid from the selected mode and
 * measures board cells in pixels and world units. It shuffles tray positions, clones the piece
 * prefab, and gives each piece a mask shape plus a crop of the image. Update handles a press
 * (raycast pick), a release (snap, drop in the tray area or a delayed return), pointer following,
 * the looping tutorial and the end timer. The held piece lives in _pickedPuzzle/_pickedProperties
 * until putPiece clears it. The occupied array decides completion, after which particles play and
 * the Menu scene loads.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PuzzleScript : MonoBehaviour
{
    /// <summary>
    /// Sentinel stored in occupied for a slot whose piece is not snapped into place;
    /// isPuzzleComplete looks only for this value.
    /// </summary>
    private static int INT_NULL = -999;

    /// <summary>
    /// Scratch vector reused by putPuzzleOnCorrectPosition, checkPiecesCollission and solve to
    /// build positions component by component.
    /// </summary>
    private Vector3 _tmpVec3 = new Vector3();
    private Vector3 _piecePosition = new Vector3();

    /// <summary>
    /// The piece being dragged, or null when nothing is held. The release branch in Update only
    /// runs while this is set, and putPiece clears it together with _pickedProperties.
    /// </summary>
    private GameObject _pickedPuzzle;
    private IndexScript _pickedProperties;

    RaycastHit2D[] hits;

    Vector3 mousePoint;
    Vector3 pieceDiff;
    Vector3 _tmpDist;

    /// <summary>
    /// Smallest z found among the pieces overlapping the dropped piece in checkPiecesCollission,
    /// starting from the dropped piece's own z.
    /// </summary>
    private float _fMaxZPos;
    private float _fScaleDownTime = 0.2f;

    private int _iPieceIdx;

    private float _tmpFloat;

    [Header("Main camera")]
    public Camera _camera;

    /// <summary>
    /// End-of-game timer: -1 means inactive. Completion sets it to 0, and updateTimer counts it up
    /// to 4 seconds before shutting the particles down.
    /// </summary>
    private float _fTimer = -1;

    /// <summary>
    /// Bounds of the board sprite asset itself, not of its renderer, so it ignores the board
    /// transform's scale; its extents are the half sizes used by the board and tray-area tests.
    /// </summary>
    private Bounds _mainBound;

    /// <summary>
    /// World position of a piece at the moment it is picked; returnToOriginPosition tweens back to
    /// it, and because it is read before the lift to z -8 it restores the original z as well.
    /// </summary>
    Vector3 pointOfOrigin;
    /// <summary>
    /// One entry per piece index: INT_NULL until that piece is snapped, then the piece's own index.
    /// </summary>
    int[] occupied;

    public GameObject go;

    private Texture2D _tmpMainImage;
    public Sprite[] tiles;
    public GameObject goMainBoard;

    /// <summary>
    /// Scale of pieces lying in the tray; a pick tweens to scale 1 and a drop or return tweens back
    /// to this.
    /// </summary>
    private Vector3 minScale = new Vector3(0.4f, 0.4f, 1);

    int _iPieceX = 0;
    int _iPieceY = 0;
    int _iPiecesCnt = 0;

    /// <summary>
    /// Pieces indexed row-major: index = row * _iPieceX + column, with row 0 at the top of the
    /// board.
    /// </summary>
    GameObject [] _pieces;

    Vector3 boardCenter;

    /// <summary>
    /// Shape code for each piece index, row-major, read by the if chain in Start to choose mask
    /// sprite, mask rotation and crop growth. The table must hold exactly _iPieceX * _iPieceY
    /// entries: 6, 12 or 24.
    /// </summary>
    private int[] iTileSet;
    private int[] iTileSet2x3 = new int[] { 0, 1, 2, 3, 4, 5 };   // 3x2
    private int[] iTileSet4x3 = new int[] { 0, 1, 6, 7, 8, 9, 10, 11, 12, 13, 4, 5 };    // 4x3
    private int[] iTileSet6x4 = new int[] { 0, 1, 6, 1, 6, 7,
                                            8, 9, 10, 9, 10, 11,
                                            14, 10, 9, 10, 9, 15,
                                            3, 4, 13, 4, 13, 16 };   // 6x4

    private float _fPieceW;
    private float _fPieceH;

    /// <summary>
    /// World size of one board cell. Half of it is the snap tolerance in isOnCorrectPlace.
    /// </summary>
    private float _fBoardTileW;
    private float _fBoardTileH;

    private Vector3 _vecClippingPos;

    private Sprite _tmpSprite;

    private float _fPixelPerUnit;
    int _iTileW;
    int _iTileH;
    int _iClipPosX;
    int _iClipPosY;
    int _iClipDiffX;
    int _iClipDiffY;
    int _iClippingW;
    int _iClippingH;
    int _iClippingX;
    int _iClippingY;

    /// <summary>
    /// World-space centre of each piece's target cell on the board, indexed like _pieces.
    /// </summary>
    Vector2[] puzzleCenters;

    float _fScaleX;
    float _fScaleY;

    [Header("Particle systems")]
    public ParticleSystem ps;
    public ParticleSystem ps2;
    public ParticleSystem ps3;
    public ParticleSystem ps4;
    public ParticleSystem ps5;
    public ParticleSystem ps6;
    public ParticleSystem ps7;
    public ParticleSystem ps8;
    public ParticleSystem ps9;

    public ParticleSystem ps10;
    public ParticleSystem ps11;
    public ParticleSystem ps12;
    public ParticleSystem ps13;
    public ParticleSystem ps14;
    public ParticleSystem ps15;
    public ParticleSystem ps16;

    /// <summary>
    /// Euler angles of the picked piece before the pick tween; rotateAndScaleBack and LerpScaleDown
    /// rotate back to them.
    /// </summary>
    private Vector3 _vecBeforePickRotation;
    private float alphaCutOff;
    /// <summary>
    /// Despite the name, Start multiplies both the horizontal and the vertical mask scale by this
    /// value.
    /// </summary>
    private float scaleMultiplierX;
    /// <summary>
    /// Tray position for each piece index. Vector3.zero marks a slot not yet assigned during the
    /// shuffle in Start.
    /// </summary>
    private Vector3[] puzzlePosition;
    /// <summary>
    /// Keeps its value between iterations of the shuffle loop and starts at 0, so the first
    /// iteration always fills slot 0.
    /// </summary>
    private int _iRandomIdx;

    [Header("Others")]
    public AnimationCurve ac;

    /// <summary>
    /// ps2 start colour captured in Start, written back before the balloon burst in
    /// createEndParticles.
    /// </summary>
    ParticleSystem.MinMaxGradient baseColor;

    GameObject tutorialPiece;

    public GameObject _piecePrefab;
    Ray ray;

    /// <summary>
    /// World size of a piece body, used to scale the emission shape of ps3 when a piece snaps.
    /// </summary>
    float _psSizeX;
    float _psSizeY;

    public ScreenShake ss;

    [Header("Particle materials")]
    public Material matBubble;
    public Material matBallon;

    /// <summary>
    /// True while a piece is tweening back to its origin; new picks are refused until the tween's
    /// completion callback clears it.
    /// </summary>
    private bool bReturning = false;

    /// <summary>
    /// Stops a second pick tween starting while one is running. unlockTween clears it when the
    /// scale tween ends, and destroyTutorial clears it as well.
    /// </summary>
    private bool _tweenLock = false;
    private Color tmpCol;
    /// <summary>
    /// Particle buffer for ps6, allocated once at the system's maximum particle count.
    /// </summary>
    private ParticleSystem.Particle[] tmpPart;

    private GameObject TutorialPuzzle;

    /// <summary>
    /// The whole puzzle is built here once. The order matters: board measurements come first, then
    /// target centres, then shuffled tray positions, then one prefab instance per piece, each with
    /// its mask and image crop.
    /// </summary>
    void Start()
    {
        // Dle vybrane obrazu spocitat puzzle pieces
        if (GameDataManager.instance.iSelectedMode == 0)
        {
            // Mode 0 gives 3 columns by 2 rows, mode 1 gives 4 by 3, and any other mode gives 6 by
            // 4.
            _iPieceX = 3;
            _iPieceY = 2;
            iTileSet = iTileSet2x3;
            alphaCutOff = 0.15f;
            scaleMultiplierX = 1;
        }
        else if (GameDataManager.instance.iSelectedMode == 1)
        {
            _iPieceX = 4;
            _iPieceY = 3;
            iTileSet = iTileSet4x3;
            alphaCutOff = 0.15f;
            scaleMultiplierX = 1;
        }
        else
        {
            _iPieceX = 6;
            _iPieceY = 4;
            iTileSet = iTileSet6x4;
            alphaCutOff = 0.02f;
            scaleMultiplierX = 1.0052f;
        }

        // For example, 6 * 4 = 24 pieces in the largest mode; every per-piece array below is sized
        // from this.
        _iPiecesCnt = _iPieceX * _iPieceY;

        _pieces = new GameObject[_iPiecesCnt];

        occupied = new int[_iPiecesCnt];

        puzzleCenters = new Vector2[_iPiecesCnt];
        puzzlePosition = new Vector3[_iPiecesCnt];

        // Read before any end effect changes ps2, so the balloon case can restore the colour.
        baseColor = ps2.main.startColor;

        _tmpMainImage = GameDataManager.instance.levelImage.texture;

        // Child 1 of the board carries the level image; it is kept at alpha 0.1 as a faint guide
        // under the pieces.
        SpriteRenderer _mainBoardSprite = goMainBoard.transform.GetChild(1).GetComponent<SpriteRenderer>();

        _mainBoardSprite.sprite = GameDataManager.instance.levelImage;

        Color tmpCol = _mainBoardSprite.color;
        tmpCol.a = 0.1f;
        _mainBoardSprite.color = tmpCol;

        Bounds _boardBound = _mainBoardSprite.bounds;

        // Pixels per unit
        float _pixelPerUnit = _mainBoardSprite.sprite.pixelsPerUnit;

        // Board cell w (in pixels)
        int _boardCellW = (int)Mathf.Floor((_boardBound.size.x / _iPieceX) * _pixelPerUnit);

        // Board cell h (in pixels)
        int _boardCellH = (int)Mathf.Floor((_boardBound.size.y / _iPieceY) * _pixelPerUnit);
        
        // Board cell w (in local)
        float _boardCellWLocal = _boardCellW / _pixelPerUnit;

        // Board cell h (in local)
        float _boardCellHLocal = _boardCellH / _pixelPerUnit;

        // Tile sprite size
        float _fTileSpriteW = tiles[0].bounds.size.x / 5;
        // The tile sprite is treated as a 5 by 5 grid of units. The middle 3 by 3 units are the
        // piece body that must fill one board cell, and one unit on each side is left around it.
        float _fTileSpriteH = tiles[0].bounds.size.y / 5;
                
        float _fTileBodyW = _fTileSpriteW * 3;
        float _fTileBodyH = _fTileSpriteH * 3;

        // These locals hide the fields of the same name, so everything below uses the locals. Cell
        // width is divided by body height and cell height by body width. For example, a cell 2.4
        // units wide with a body 1.2 units high gives a horizontal scale of 2.
        float _fScaleX = (_boardCellWLocal / _fTileBodyH) * scaleMultiplierX;
        float _fScaleY = (_boardCellHLocal / _fTileBodyW) * scaleMultiplierX;

        // Tile size (in pixels)
        int _fTileW = Mathf.RoundToInt(_fTileSpriteW * 92.16f);
        // The constant converts one tile unit from world size to image pixels. Crop rectangles
        // below grow by two or four of these units on the sides where the mask reaches past the
        // cell.
        int _fTileH = Mathf.RoundToInt(_fTileSpriteH * 92.16f);
                
        // Main texture w, h
        int _tmpMainImageW = _mainBoardSprite.sprite.texture.width;
        int _tmpMainImageH = _mainBoardSprite.sprite.texture.height;

        // Clip pos
        int _clipPosX = 0;
        // Texture pixel rows count up from the bottom, so the first crop, the top-left cell,
        // starts one cell below the top. For example, height 1024 and cell height 341 give 683.
        int _clipPosY = _tmpMainImageH - _boardCellH;

        // Clipping position
        int _clippingX = 0;
        int _clippingY = 0;

        int _iPieceNumber;
        int _width;
        int _height;

        // Sprite bounds ignore the board transform, unlike _boardBound above, which comes from the
        // renderer in world space.
        _mainBound = _mainBoardSprite.sprite.bounds;

        // z is dropped so that the distance tests against the board measure only x and y.
        boardCenter = new Vector3(goMainBoard.transform.position.x, goMainBoard.transform.position.y, 0);
        
        // Compute where the pieces should be

        _fBoardTileW = _mainBoardSprite.bounds.size.x / _iPieceX;
        _fBoardTileH = _mainBoardSprite.bounds.size.y / _iPieceY;

        for (int j = 0; j < _iPieceY; j++)
        {
            for (int i = 0; i < _iPieceX; i++)
            {
                // Row j and column i map row-major, so with 3 columns, row 1 column 2 is piece 5.
                _iPieceNumber = (j * _iPieceX) + i;

                // Left edge of the board sprite plus half a cell plus i cells. For example, a
                // board at x 2.4 with a half width of 4 and 3 cells of 2.667 puts column 0 at
                // -0.267.
                puzzleCenters[_iPieceNumber].x = (_fBoardTileW / 2) + (i * _fBoardTileW) + goMainBoard.transform.position.x - goMainBoard.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite.bounds.extents[0];
                // Mirrors the x formula downward from the top edge, so rows go down the board as j
                // grows.
                puzzleCenters[_iPieceNumber].y = -(_fBoardTileH / 2) - (j * _fBoardTileH) + goMainBoard.transform.position.y + goMainBoard.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite.bounds.extents[1];

                // Reset to the zero marker that the shuffle loop below tests for.
                puzzlePosition[_iPieceNumber] = Vector3.zero;
            }
        }

        // pieceScale is the vertical step between tray pieces. startPX reduces to (n - 1) *
        // pieceScale / 2 for n = _iPieceX, centring each tray column on y 0; with n 3 and a step
        // of 1 the pieces sit at 1, 0 and -1.
        float pieceScale = tiles[0].bounds.size.y * 0.38f * _fScaleY;
        float startPX = 5 - ((10 - (pieceScale * _iPieceX)) / 2) - (pieceScale / 2);

        // Shuffle: the j-th layout spot goes to a random slot still at Vector3.zero. Columns are j
        // / _iPieceX, starting at x -7.85 and stepping right; rows are j % _iPieceX going down. z
        // is -0.1 * j, so each later spot gets a smaller z.
        for ( int j = 0;  j < _iPiecesCnt; j++)
        {
            while (puzzlePosition[_iRandomIdx] != Vector3.zero)
            {
                _iRandomIdx = UnityEngine.Random.Range(0, _iPiecesCnt);
            }

            puzzlePosition[_iRandomIdx] = new Vector3(-7.85f + ((j / _iPieceX) * tiles[0].bounds.size.x * 0.38f * _fScaleX), // X value
                                                    startPX - (j % _iPieceX) * tiles[0].bounds.size.y * 0.38f * _fScaleY, // Y value
                                                    j * -0.1f);
        }

        for (int x = 0; x < _iPiecesCnt; x++)
        {
            _piecePosition = puzzlePosition[x];

            _pieces[x] = Instantiate(_piecePrefab, _piecePosition, Quaternion.identity);

            // Names run p0, p1 and so on, matching the piece index.
            _pieces[x].transform.name = "p"+x;

            _pieces[x].transform.SetParent(transform);

            // Every slot starts unplaced; only putPuzzleOnCorrectPosition or solve fill it.
            occupied[x] = INT_NULL;

            // Vypocitat, ktery puzzle dil ma byt pouzit a parametry pro maskovani obrazu
            
            _vecClippingPos.x = 0;
            _vecClippingPos.y = 0;
            _vecClippingPos.z = 0;

            // The crop starts as exactly one board cell at the running clip origin. Each shape
            // code then widens it on the sides its mask reaches into, and shifts _vecClippingPos
            // so the centred crop still lines up with the mask.
            _width = _boardCellW;
            _height = _boardCellH;

            _clippingX = _clipPosX;
            _clippingY = _clipPosY;

            // Code 0: width grows by two units with the origin unchanged, so the crop reaches
            // right. Its centre therefore moves one unit right, which the +_fTileSpriteW offset
            // matches.
            if (iTileSet[x] == 0)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[2];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 180, 90);
                // A mask turned by 90 degrees has its scale components swapped, so the rotated
                // body still spans the cell's width and height.
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleY, _fScaleX, 1);

                _width += _fTileW * 2;

                _vecClippingPos.x += _fTileSpriteW;
            }
            else if (iTileSet[x] == 1)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[0];
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleX, _fScaleY, 1);

                _height += _fTileH * 2;

                _vecClippingPos.y -= _fTileSpriteH;

                // The origin moves down by the same two units the height grew, so the crop reaches
                // below the cell. Its centre drops one unit, matching the -_fTileSpriteH offset
                // above.
                _clippingY -= _fTileH * 2;
            }
            else if (iTileSet[x] == 2)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[2];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, 90);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleY, _fScaleX, 1);

                _width += _fTileW * 2;

                // Code 2 mirrors code 0: the origin moves left by the two added units, so the crop
                // reaches left and the image offset is negative.
                _clippingX -= _fTileW * 2;

                _vecClippingPos.x -= _fTileSpriteW;
            }
            else if (iTileSet[x] == 3)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[2];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 180, 0);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleX, _fScaleY, 1);

                // Height grows with the origin unchanged, so the crop reaches above the cell and
                // the image moves up one unit.
                _height += _fTileH * 2;

                _vecClippingPos.y += _fTileSpriteH;
            }
            else if (iTileSet[x] == 4)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[3];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, -90);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleY, _fScaleX, 1);

                // Four units of width with the origin moved left by two reach two units past both
                // sides. The crop centre stays on the cell, so no offset is needed.
                _width += _fTileW * 4;

                _clippingX -= _fTileW * 2;
            }
            else if (iTileSet[x] == 5)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[2];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, 0);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleX, _fScaleY, 1);

                _height += _fTileH * 2;

                _vecClippingPos.y += _fTileSpriteH;
                _vecClippingPos.x -= 0.003f;
            }
            else if (iTileSet[x] == 6)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[3];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, 90);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleY, _fScaleX, 1);

                _width += _fTileW * 4;

                _clippingX -= _fTileW * 2;
            }
            else if (iTileSet[x] == 7)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[2];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(180, 0, 0);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleX, _fScaleY, 1);

                _height += _fTileH * 2;

                _clippingY -= _fTileH * 2;

                _vecClippingPos.y -= _fTileSpriteH;
            }
            else if (iTileSet[x] == 8)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[3];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, 180);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleX, _fScaleY, 1);

                // Four units of height with the origin moved down by two reach past the top and
                // the bottom, keeping the centre in place.
                _height += _fTileH * 4;

                _clippingY -= _fTileH * 2;
            }
            else if (iTileSet[x] == 9)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[1];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, 90);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleY, _fScaleX, 1);

                _width += _fTileW * 4;

                _clippingX -= _fTileW * 2;
            }
            else if (iTileSet[x] == 10)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[1];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, 0);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleX, _fScaleY, 1);

                _height += _fTileH * 4;

                _clippingY -= _fTileH * 2;
            }
            else if (iTileSet[x] == 11)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[0];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, -90);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleY, _fScaleX, 1);

                _width += _fTileW * 2;

                _clippingX -= _fTileW * 2;

                _vecClippingPos.x -= _fTileSpriteW;
            }
            else if (iTileSet[x] == 12)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[2];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, -90);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleY, _fScaleX, 1);

                _width += _fTileW * 2;

                _vecClippingPos.x += _fTileSpriteW;
            }
            else if (iTileSet[x] == 13)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[0];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, 180);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleX, _fScaleY, 1);

                _height += _fTileH * 2;

                _vecClippingPos.y += _fTileSpriteH;
            }
            else if (iTileSet[x] == 14)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[0];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, 90);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleY, _fScaleX, 1);

                _width += _fTileW * 2;

                _vecClippingPos.x += _fTileSpriteW;
            }
            else if (iTileSet[x] == 15)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[3];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, 0);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleX, _fScaleY, 1);

                _height += _fTileH * 4;

                _clippingY -= _fTileH * 2;
            }
            else if (iTileSet[x] == 16)
            {
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[2];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 180, -90);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleY, _fScaleX, 1);

                _width += _fTileW * 2;

                _clippingX -= _fTileW * 2;

                _vecClippingPos.x -= _fTileSpriteW;
            }
            else {
                // Codes outside 0 to 16 keep a one-cell crop with no offset, and only the
                // horizontal scale gets the multiplier again.
                _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite = tiles[2];
                _pieces[x].transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, 90);
                _pieces[x].transform.GetChild(0).transform.localScale = new Vector3(_fScaleY * scaleMultiplierX, _fScaleX, 1);
            }

            // Child 2 takes the same sprite, rotation and scale as the mask, giving a second copy
            // of the piece outline. It is hidden once the piece is placed and in the tutorial's
            // hideShadow.
            _pieces[x].transform.GetChild(2).GetComponent<SpriteRenderer>().sprite = _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().sprite;
            _pieces[x].transform.GetChild(2).transform.rotation = _pieces[x].transform.GetChild(0).transform.rotation;
            _pieces[x].transform.GetChild(2).transform.localScale = _pieces[x].transform.GetChild(0).transform.localScale;

            // Orezani pro puzzle dil

            _tmpSprite = Sprite.Create(_tmpMainImage,
                                       new Rect(_clippingX, _clippingY, _width, _height),
                                       new Vector2(0.5f, 0.5f),
                                       _pixelPerUnit);

            // The crop sprite above uses the board sprite's pixels per unit, so one cell of it
            // matches one board cell in world size.
            _pieces[x].transform.GetChild(0).GetComponent<SpriteMask>().alphaCutoff = alphaCutOff;

            _pieces[x].transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = _tmpSprite;
            _pieces[x].transform.GetChild(1).rotation = Quaternion.Euler(0, 0, 0);

            _pieces[x].transform.GetChild(1).transform.localPosition = _vecClippingPos;

            // Shows the image only inside the mask, which cuts the rectangular crop to the piece
            // shape.
            _pieces[x].transform.GetChild(1).GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.VisibleInsideMask;

            _pieces[x].transform.localScale = minScale;

            // Recorded before the random tilt below, so baseRotation is the upright rotation that
            // a pick tweens back to.
            _pieces[x].GetComponent<IndexScript>().baseRotation = _pieces[x].transform.rotation;
            _pieces[x].GetComponent<IndexScript>().baseZPos = _pieces[x].transform.position.z;
            _pieces[x].GetComponent<IndexScript>().pieceIdx = x;

            Vector3 angles = _pieces[x].transform.rotation.eulerAngles;
            // The integer overload of Random.Range excludes its maximum, so the tilt is a whole
            // number of degrees from -30 to 29.
            _pieces[x].transform.rotation = Quaternion.Euler(angles.x, angles.y, angles.z + UnityEngine.Random.Range(-30, 30));

            _psSizeX = _fTileBodyH * _fScaleX;
            _psSizeY = _fTileBodyW * _fScaleY;

            // In the 6 by 4 mode the collider covers the whole tile sprite, margins included; in
            // the smaller modes it covers only the body.
            if (GameDataManager.instance.iSelectedMode > 1)
            {
                _pieces[x].transform.GetComponent<BoxCollider2D>().size = new Vector2(tiles[0].bounds.size.x * _fScaleX, tiles[0].bounds.size.y * _fScaleY);
            }
            else
            {
                _pieces[x].transform.GetComponent<BoxCollider2D>().size = new Vector2(_fTileBodyH * _fScaleX, _fTileBodyW * _fScaleY);
            }
            
            // Advances the crop origin one cell to the right for the next piece.
            _clipPosX += _boardCellW;

            // Krok pro dalsi puzzle dil
            if (_clipPosX + (_iPieceX - 1) >= _tmpMainImage.width)
            {
                _clipPosX = 0;
                _clipPosY = _clipPosY - _boardCellH;
            }

        }

        _fTimer = -1;
    }

    // Update is called once per frame
    void Update()
    {
        // Runs before input, so a return delay that expires this frame sends the piece home before
        // a new press is read.
        waitUntilReturn();

        // Press left mouse button
        if (Input.GetMouseButtonDown(0))
        {
            // A press cancels a pending return. The piece is still held in that case, so the pick
            // branch is skipped and the drag simply goes on.
            howerTime = -1;

            hits = null;

            // Pokud se nechyti puzzle, dedukovat, na jirm puzzle dilu jsme klikli
            if (_pickedPuzzle == null && !bReturning)
            {
                ray = _camera.ScreenPointToRay(Input.mousePosition);

                // Only the first hit is examined below.
                hits = Physics2D.RaycastAll(ray.origin, ray.direction);
                if (hits != null && hits.Length > 0)
                {
                    if (hits[0].transform != null)
                    {
                        // The early return also skips pointer following, the tutorial, the timer
                        // and particle culling for this frame.
                        if (hits[0].transform.gameObject.name.Equals("Collider"))
                        {
                            return;
                        }
                        else
                        {
                            _pickedPuzzle = hits[0].transform.gameObject;
                            _pickedProperties = _pickedPuzzle.GetComponent<IndexScript>();
                            
                            // Snapped pieces are locked: the pick is undone at once.
                            if (_pickedProperties.isPlaced)
                            {
                                _pickedPuzzle = null;
                                _pickedProperties = null;
                            }
                            else
                            {
                                // Must come before rotateAndScale, because it clears the tween
                                // lock that the tutorial's own pick may still hold.
                                destroyTutorial();

                                pointOfOrigin = _pickedPuzzle.transform.position;

                                if (_pickedProperties.isPlaced)
                                {
                                    occupied[_pickedProperties.pieceIdxInArr] = INT_NULL;
                                }

                                // The held piece sits at z -8, below every tray z, until
                                // returnToBaseZCoord or the return tween restores its z.
                                _pickedPuzzle.transform.position = new Vector3(_pickedPuzzle.transform.position.x, _pickedPuzzle.transform.position.y, -8f);

                                pieceDiff = Camera.main.ScreenToWorldPoint(Input.mousePosition) - _pickedPuzzle.transform.position;
                                // Keeps the horizontal grab offset but fixes y at -1.5, so the
                                // piece follows 1.5 units above the pointer. The z difference
                                // keeps it at -8 while it follows.
                                pieceDiff.y = -1.5f;
                                
                                rotateAndScale(_pickedPuzzle);
                            }
                        }
                    }
                }
            }
        }
        else if (_pickedPuzzle != null && Input.GetMouseButtonUp(0))
        {
                // Release outcomes: inside the board at the right cell it snaps; inside the board
                // elsewhere, or anywhere outside the board and tray area, a 0.75 second delay
                // starts; in the tray area it is dropped where it is.
                if (isPieceInBound()) {

                    if (isOnCorrectPlace()) {
                        
                        returnToBaseZCoord();
                        putPuzzleOnCorrectPosition();

                    } else {
                        // During this delay the piece is still held and keeps following the
                        // pointer; waitUntilReturn then sends it back.
                        howerTime = 0.75f;    
                    }                    

                } else if (isPieceInPuzzleBox()) {

                    justPutPuzzleDown();

                }
                else {
                    howerTime = 0.75f;
                }

                // Checked on every release, whatever happened to the piece.
                if (isPuzzleComplete()) {
                    SoundManagerScript.instance.fadeOut();
                    SoundManagerScript.instance.playSfxWin();
                    
                    createEndParticles();
                    
                    // Starts the 4 second countdown in updateTimer that ends in the Menu scene.
                    _fTimer = 0;

                    // Board and pieces slide to the origin together and grow to 1.15, so the
                    // solved picture ends centred.
                    LeanTween.move(goMainBoard, new Vector3(0, 0, 0), 1.5f).setEase(LeanTweenType.easeInOutCubic);
                    LeanTween.move(gameObject, new Vector3(0, 0, 0), 1.5f).setEase(LeanTweenType.easeInOutCubic);

                    LeanTween.scale(goMainBoard, new Vector3(1.15f, 1.15f, 1.15f), 1f).setDelay(0.1f).setEase(LeanTweenType.easeInOutCubic);
                    LeanTween.scale(gameObject, new Vector3(1.15f, 1.15f, 1.15f), 1f).setDelay(0.1f).setEase(LeanTweenType.easeInOutCubic);
                }    
        }

        // Runs after input handling, so a piece picked this frame already follows the pointer.
        updateMousePosition();

        updateTutorial();

        updateTimer();

        checkParticles();
        
    }

    /// <summary>
    /// Places the held piece at the pointer minus the grab offset every frame while a piece is
    /// held.
    /// </summary>
    void updateMousePosition() {

        if (_pickedPuzzle == null) {
            return;
        }

        mousePoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        _pickedPuzzle.transform.position = mousePoint - pieceDiff;      
    }

    /// <summary>
    /// Snaps the held piece to the exact centre of its cell at its base z, bursts ps3 sized to the
    /// piece, shakes the screen, marks the slot, locks the piece and hides its outline copy, then
    /// releases it through putPiece.
    /// </summary>
    void putPuzzleOnCorrectPosition() {

        if (_pickedPuzzle == null) {
            return;
        }

        // -1 cancels any pending return for this piece.
        howerTime = -1;

        _tmpVec3[0] = puzzleCenters[_pickedProperties.pieceIdx].x;
        _tmpVec3[1] = puzzleCenters[_pickedProperties.pieceIdx].y;
        _tmpVec3[2] = _pickedProperties.baseZPos;

        ParticleSystem.ShapeModule sm = ps3.shape;
        sm.scale = new Vector3(_psSizeX, _psSizeY, 0.1f);

        ss.VibrateForTime(0.1f, 0.025f);
        
        ps3.transform.position = _tmpVec3;
        ps3.Play();

        _pickedPuzzle.transform.position = _tmpVec3;

        // Each slot stores the index of its own piece, so completion needs every piece snapped to
        // its own cell.
        occupied[_pickedProperties.pieceIdx] = _pickedProperties.pieceIdx;
        _pickedProperties.isPlaced = true;

        _pickedPuzzle.transform.GetChild(2).gameObject.SetActive(false);

        SoundManagerScript.instance.playSfx();

        putPiece();
    }

    /// <summary>
    /// Leaves the piece where it was released, clamped to y 4.5 or below and x -9 or above. It is
    /// tweened back to tray scale and its pre-pick tilt, given its base z, then released.
    /// </summary>
    void justPutPuzzleDown() {

        if (_pickedPuzzle == null) {
            return;
        }

        howerTime = -1;

        if (_pickedPuzzle.transform.position.y > 4.5f) {
            _pickedPuzzle.transform.position = new Vector3(_pickedPuzzle.transform.position.x, 4.5f, _pickedPuzzle.transform.position.z);
        }

        if (_pickedPuzzle.transform.position.x < -9) {
            _pickedPuzzle.transform.position = new Vector3(-9, _pickedPuzzle.transform.position.y, _pickedPuzzle.transform.position.z);
        }

        rotateAndScaleBack();
        returnToBaseZCoord();

        putPiece();        

    }

    /// <summary>
    /// Acts only when howerTime is in the range above -0.9 and up to 0, which is the state
    /// waitUntilReturn leaves on the frame the delay expires. The -1 set by a press, snap or drop
    /// makes it do nothing.
    /// </summary>
    void returnToOriginPosition() {

        if (_pickedPuzzle == null) {
            return;
        }

        if (howerTime < -.9f) {
            return;
        }

        if (howerTime > 0) {
            return;
        }

        if (_pickedPuzzle == null) {
            return;
        }

        // Blocks new picks for the 0.45 seconds of the move; the completion callback clears it.
        bReturning = true;

        rotateAndScaleBack();

        LeanTween.move(_pickedPuzzle, pointOfOrigin, .45f).setOnComplete(() => {
            bReturning = false;
        });



        LeanTween.scaleZ(_pickedPuzzle, _pickedProperties.baseZPos, .45f).setDelay(.45f);

        SoundManagerScript.instance.playSfxReturnPiece();

        // Releases the piece at once while the move tween is still running. The piece is still at
        // z -8 then, so checkPiecesCollission finds no smaller z and swaps nothing.
        putPiece();
    }

    void returnToBaseZCoord() {

        if (_pickedPuzzle != null) {
            _pickedPuzzle.transform.position = new Vector3(_pickedPuzzle.transform.position.x, _pickedPuzzle.transform.position.y, _pickedProperties.baseZPos);
        }
    }

    /// <summary>
    /// Half-size test around the board centre, in x and y only. It matches the board's world area
    /// while the board is at scale 1, which holds until completion.
    /// </summary>
    bool isPieceInBound() {

        _tmpDist = _pickedPuzzle.transform.position - boardCenter;

        return Mathf.Abs(_tmpDist[0]) <= _mainBound.extents[0] && Mathf.Abs(_tmpDist[1]) <= _mainBound.extents[1];
    }

    /// <summary>
    /// Both conditions together hold only when the piece is more than half a board width to the
    /// left of the centre, at any height. For example, with a half width of 4, dx -5 passes and dx
    /// 5 fails.
    /// </summary>
    bool isPieceInPuzzleBox() {

        _tmpDist = _pickedPuzzle.transform.position - boardCenter;
        
        return Mathf.Abs(_tmpDist[0]) > _mainBound.extents[0] && _tmpDist[0] < _mainBound.extents[0];
    }

    /// <summary>
    /// The order matters: checkPiecesCollission reads _pickedPuzzle, so it must run before the
    /// references are cleared.
    /// </summary>
    void putPiece() {

        if (_pickedPuzzle == null) {
            return;
        }

        checkPiecesCollission();

        hits = null;
        _pickedPuzzle = null;
        _pickedProperties = null;

    } 

    /// <summary>
    /// True only with a mouse present and the pointer strictly inside the screen rectangle.
    /// </summary>
    bool isPointer() {
        if (!Input.mousePresent) {
            return false;
        }

        return (Input.mousePosition.x > 0 && Input.mousePosition.x < Screen.width && Input.mousePosition.y > 0 && Input.mousePosition.y < Screen.height) ? true : false;
    }    

    /*
        Check, if bounds b1 and b2 are in collision.
    */
    bool inCollission(Bounds b1, Bounds b2) {

        // Uses b1's full size per axis rather than half the summed sizes, so the test is true when
        // the centres are within one b1 width and height. For example, a size of 2 and centres 1.5
        // apart give true; the result depends on which bounds come first.
        _tmpDist = b1.center - b2.center;

        return Mathf.Abs(_tmpDist[0]) <= b1.size.x &&
               Mathf.Abs(_tmpDist[1]) <= b1.size.y;
    }

    /*
        Function check, if puzzle is on correct position
    */
    bool isOnCorrectPlace() {

        // Within half a cell of the target centre on both axes. For example, cells 2.667 wide
        // allow up to 1.333 either side.
        return (Mathf.Abs(puzzleCenters[_pickedProperties.pieceIdx].x - _pickedPuzzle.transform.position.x) < _fBoardTileW / 2) &&
               (Mathf.Abs(puzzleCenters[_pickedProperties.pieceIdx].y - _pickedPuzzle.transform.position.y) < _fBoardTileH / 2);
    }

    /// <summary>
    /// Among the other pieces whose image bounds overlap the dropped piece, this finds the one with
    /// the smallest z below the dropped piece's own z, then swaps z values. For example, dropped at
    /// -0.3 and overlapping -0.5 and -0.2: the dropped piece takes -0.5 and the other takes -0.3.
    /// </summary>
    void checkPiecesCollission() {

        _fMaxZPos = _pickedPuzzle.transform.position.z;

        for (int i = 0; i < _iPiecesCnt; i++) {

            if (_pickedPuzzle != _pieces[i])
            {
                if (inCollission(_pickedPuzzle.transform.GetChild(1).GetComponent<SpriteRenderer>().bounds, _pieces[i].transform.GetChild(1).GetComponent<SpriteRenderer>().bounds))
                {
                    if (_fMaxZPos > _pieces[i].transform.position.z)
                    {
                        _fMaxZPos = _pieces[i].transform.position.z;
                        _iPieceIdx = i;
                    }
                }
            }

        }

        // Unchanged only when no overlapping piece had a smaller z; _iPieceIdx is read only when a
        // smaller one was found.
        if (_fMaxZPos != _pickedPuzzle.transform.position.z) {
            _tmpFloat = _pickedPuzzle.transform.position.z;

            _tmpVec3[0] = _pickedPuzzle.transform.position.x;
            _tmpVec3[1] = _pickedPuzzle.transform.position.y;
            _tmpVec3[2] = _pieces[_iPieceIdx].transform.position.z;

            _pickedPuzzle.transform.position = _tmpVec3;

            _tmpVec3[0] = _pieces[_iPieceIdx].transform.position.x;
            _tmpVec3[1] = _pieces[_iPieceIdx].transform.position.y;
            _tmpVec3[2] = _tmpFloat;

            _pieces[_iPieceIdx].transform.position = _tmpVec3;
        }

    }

    /// <summary>
    /// Complete once no slot still holds the INT_NULL sentinel.
    /// </summary>
    bool isPuzzleComplete() {

        for (int x = 0, len = occupied.Length; x < len; x++) {
            if (occupied[x] == INT_NULL) {
                return false;
            }
        }

        return true;
    }

    public void callMenu()
    {
        SoundManagerScript.instance.stopSfx();
        SoundManagerScript.instance.playSfxClick();

        SceneManager.LoadScene("Menu");
    }

    /// <summary>
    /// Puts the pieces back in a fixed tray layout of four per column, whatever the grid size. For
    /// example, i 5 gives x -6.1, y 1.5 and z -0.5. Each piece gets 0 to 25 more degrees of tilt,
    /// its base z is reset and it is unlocked. The board and this object go back to x 2.4 at scale
    /// 1.
    /// </summary>
    public void resetPuzzle() {

        for (int i = 0; i < _iPiecesCnt; i++)
        {            
            occupied[i] = INT_NULL;
            
            _pieces[i].transform.rotation = Quaternion.Euler(_pieces[i].transform.rotation.eulerAngles.x, _pieces[i].transform.rotation.eulerAngles.y, _pieces[i].transform.rotation.eulerAngles.z + UnityEngine.Random.Range(0f, 25f));

            _piecePosition.x = -8f + (i / 4) * 1.9f; // X value

            _piecePosition.y = 4f - ((i % 4) * 2.5f);    // Y value

            _piecePosition.z = i * -0.1f; // Z value
            
            _pieces[i].transform.position = _piecePosition;

            _pieces[i].transform.localScale = minScale;

            goMainBoard.transform.localScale = new Vector3(1, 1, 1);
            gameObject.transform.localScale = new Vector3(1, 1, 1);

            goMainBoard.transform.position = new Vector3(2.4f, 0, 0);
            gameObject.transform.position = new Vector3(2.4f, 0, 0);

            _pieces[i].GetComponent<IndexScript>().isPlaced = false;
            _pieces[i].GetComponent<IndexScript>().baseZPos = _pieces[i].transform.position.z;
        }

        ps.Clear();
        ps2.Clear();

        ps.Stop();
        ps2.Stop();
    }

    /// <summary>
    /// The scale drops linearly by 0.6 on each axis over the time given, so the end scale is the
    /// original minus 0.6. Angles above 180 are shifted to negatives so the lerp turns the short
    /// way: 350 becomes -10, giving a 30 degree turn to 20 instead of 330.
    /// </summary>
    IEnumerator LerpScaleDown (float time, Transform t) {

        float originalTime = 0;
        Vector3 originalScale = t.localScale;
        Vector3 targetScale = new Vector3(0.6f, 0.6f, 0.6f);

        Vector3 originalRotation = t.localRotation.eulerAngles;

        if (_vecBeforePickRotation.z > 180) {
            _vecBeforePickRotation.z -= 360;
        }

        if (originalRotation.z > 180) {
            originalRotation.z -= 360;
        }

        while (originalTime < time) {

            originalTime += Time.deltaTime;            
            t.localScale = originalScale - targetScale * (originalTime / time);            
            t.localRotation = Quaternion.Euler(Vector3.Lerp(originalRotation, _vecBeforePickRotation, originalTime / time));

            yield return 0;
        }
    }

    void unlockTween()
    {
        _tweenLock = false;
    }

    /// <summary>
    /// Grows the piece to scale 1 and turns it upright in 0.2 seconds, after saving its current
    /// angles for the way back. While the lock is held, a further call does nothing.
    /// </summary>
    void rotateAndScale(GameObject piece)
    {
        if (_tweenLock)
        {
            return;
        }

        _tweenLock = true;

        _vecBeforePickRotation = piece.transform.localRotation.eulerAngles;

        Vector3 a = piece.GetComponent<IndexScript>().baseRotation.eulerAngles;
        Vector3 b = piece.transform.localRotation.eulerAngles;

        if (a.z > 180) {
            a.z -= 360;
        }

        if (b.z > 180)
        {
            b.z -= 360;
        }

        LeanTween.rotate(piece, a, .2f);
        LeanTween.scale(piece, Vector3.one, .2f).setOnComplete(unlockTween);
    }

    /// <summary>
    /// Undoes rotateAndScale without checking the lock; finishing the scale tween releases the lock
    /// again.
    /// </summary>
    void rotateAndScaleBack()
    {
        LeanTween.rotate(_pickedPuzzle, _vecBeforePickRotation, .2f);
        LeanTween.scale(_pickedPuzzle, minScale, .2f).setOnComplete(unlockTween);
    }

    /// <summary>
    /// The curve ac gives the absolute scale at each fraction of the time, not a blend factor; the
    /// rotation lerps from the current angles to baseRotation, with both normalised as in
    /// LerpScaleDown.
    /// </summary>
    IEnumerator LerpPickPiece (float time, Transform t) {

        if (t.localScale.x >= 1f && t.localScale.y >= 1)
        {
            yield return 0;
        }

        float originalTime = 0;
        Vector3 originalScale = t.localScale;
        Vector3 targetScale = new Vector3(1, 1, 1);
        Vector3 originalRotation = t.localRotation.eulerAngles;
        Vector3 targetRotation = t.GetComponent<IndexScript>().baseRotation.eulerAngles;

        _vecBeforePickRotation = t.localRotation.eulerAngles;

        if (targetRotation.z > 180) {
            targetRotation.z -= 360;
        }

        if (originalRotation.z > 180) {
            originalRotation.z -= 360;
        }

        while (originalTime < time) {
            originalTime += Time.deltaTime;            
            t.localScale = targetScale * ac.Evaluate(originalTime / time);            
            t.localRotation = Quaternion.Euler(Vector3.Lerp(originalRotation, targetRotation, originalTime / time));

            yield return 0;
        }

    }

    /// <summary>
    /// Puts every piece on its cell centre at z -0.1, upright at scale 1, and fills every slot, so
    /// the completion check passes. The end sequence then runs with a 1.1 zoom instead of the 1.15
    /// used after a manual finish.
    /// </summary>
    public void solve() {

        for (int i = 0, len = occupied.Length; i < len; i++) {

            occupied[i] = i;

            _tmpVec3[0] = puzzleCenters[i].x;
            _tmpVec3[1] = puzzleCenters[i].y;
            _tmpVec3[2] = -0.1f;

            _pieces[i].transform.localScale = new Vector3(1, 1, 1);
            _pieces[i].transform.eulerAngles = _pieces[i].GetComponent<IndexScript>().baseRotation.eulerAngles;            
            _pieces[i].transform.position = _tmpVec3;
        }

        if(isPuzzleComplete())
        {
            _fTimer = 0;

            SoundManagerScript.instance.fadeOut();
            SoundManagerScript.instance.playSfxWin();

            LeanTween.move(goMainBoard, new Vector3(0, 0, 0), 1.5f).setEase(LeanTweenType.easeInOutCubic);
            LeanTween.move(gameObject, new Vector3(0, 0, 0), 1.5f).setEase(LeanTweenType.easeInOutCubic);

            LeanTween.scale(goMainBoard, new Vector3(1.1f, 1.1f, 1.1f), .8f).setDelay(.3f).setEase(LeanTweenType.easeInOutCubic);
            LeanTween.scale(gameObject, new Vector3(1.1f, 1.1f, 1.1f), .8f).setDelay(.3f).setEase(LeanTweenType.easeInOutCubic);
            
            createEndParticles();
        }

    }

    /// <summary>
    /// The end effect and its sound are chosen by the current page number, 0 to 11; any other page
    /// gets the confetti system ps.
    /// </summary>
    void createEndParticles() {

        var _mainPs = ps2.main;
        int _rnd = UnityEngine.Random.Range(0, 100);

        switch(GameDataManager.instance.iActualPage) {

            case 0:
                ps6.gameObject.SetActive(true);
                SoundManagerScript.instance.playSfxBalls();
                ps6.Play();
                break;

            case 1:
                ps9.gameObject.SetActive(true);
                SoundManagerScript.instance.playSfxSnow();
                ps9.Play();
                break;

            case 2:
                ps10.gameObject.SetActive(true);
                SoundManagerScript.instance.playSfxNeedle();
                ps10.Play();
                break;

            case 3:
                ps11.gameObject.SetActive(true);
                SoundManagerScript.instance.playSfxIndian();
                ps11.Play();
                break;

            case 4:
                ps12.gameObject.SetActive(true);
                SoundManagerScript.instance.playSfxSweat();
                ps12.Play();
                break;

            case 5:
                ps13.gameObject.SetActive(true);
                SoundManagerScript.instance.playSfxCoins();
                ps13.Play();
                break;

            case 6:
                ps4.gameObject.SetActive(true);
                SoundManagerScript.instance.playSfxBees();
                ps4.Play();
                break;

            case 7:
                ps14.gameObject.SetActive(true);
                SoundManagerScript.instance.playSfxBanana();
                ps14.Play();
                break;

            case 8:

                SoundManagerScript.instance.playSfxBallons();

                ps2.gameObject.SetActive(true);
                // ps2 is put back to its captured start colour and given the balloon material
                // before it plays.
                _mainPs.startColor = baseColor;
                ps2.GetComponent<ParticleSystemRenderer>().material = matBallon;
                ps2.Play();
                break;

            case 9:
                ps.gameObject.SetActive(true);
                SoundManagerScript.instance.playSfxConfetti();
                ps.Play();

                break;

            case 10:
                ps16.gameObject.SetActive(true);
                SoundManagerScript.instance.playSfxBees();
                ps16.Play();
                break;
                
            case 11:
                ps15.gameObject.SetActive(true);
                SoundManagerScript.instance.playSfxWind();
                ps15.Play();
                break;

            default:
                ps.gameObject.SetActive(true);
                SoundManagerScript.instance.playSfxConfetti();
                ps.Play();
                break;

        }

    }

    /// <summary>
    /// While ps6 plays, each particle at x -17 or less gets zero remaining lifetime, so it
    /// disappears past that line. The buffer is allocated once and reused every frame.
    /// </summary>
    private void checkParticles() {

        if (ps6.isPlaying)
        {
            if (tmpPart == null)
            {
                tmpPart = new ParticleSystem.Particle[ps6.main.maxParticles];
            }

            ps6.GetParticles(tmpPart);

            for (int i = 0; i < ps6.particleCount; i++)
            {
                if (tmpPart[i].position.x <= -17)
                {
                    tmpPart[i].remainingLifetime = 0;
                }
            }

            ps6.SetParticles(tmpPart, ps6.particleCount);
        }

    }

    /// <summary>
    /// Idle at -1. From 0 it counts to 4 seconds, then calls Stop on every end system each frame
    /// (ps3 is not included). Once none reports isPlaying, all of them are deactivated and the Menu
    /// scene loads.
    /// </summary>
    private void updateTimer() {

        if (_fTimer < 0)
        {
            return;
        }

        if (_fTimer < 4)
        {
            _fTimer += Time.deltaTime;
        }
        else
        {
            ps.Stop();
            ps2.Stop();
            ps4.Stop();
            ps5.Stop();
            ps6.Stop();
            ps7.Stop();
            ps8.Stop();
            ps9.Stop();
            ps10.Stop();
            ps11.Stop();
            ps12.Stop();
            ps13.Stop();
            ps14.Stop();
            ps15.Stop();
            ps16.Stop();

            if (!ps.isPlaying && 
                !ps2.isPlaying && 
                !ps5.isPlaying && 
                !ps4.isPlaying && 
                !ps6.isPlaying && 
                !ps7.isPlaying && 
                !ps8.isPlaying &&
                !ps9.isPlaying &&
                !ps10.isPlaying &&
                !ps11.isPlaying &&
                !ps12.isPlaying &&
                !ps13.isPlaying &&
                !ps14.isPlaying &&
                !ps15.isPlaying &&
                !ps16.isPlaying)
            {

                ps.gameObject.SetActive(false);
                ps2.gameObject.SetActive(false);
                ps4.gameObject.SetActive(false);
                ps5.gameObject.SetActive(false);
                ps6.gameObject.SetActive(false);
                ps7.gameObject.SetActive(false);
                ps8.gameObject.SetActive(false);
                ps9.gameObject.SetActive(false);
                ps10.gameObject.SetActive(false);
                ps11.gameObject.SetActive(false);
                ps12.gameObject.SetActive(false);
                ps13.gameObject.SetActive(false);
                ps14.gameObject.SetActive(false);
                ps15.gameObject.SetActive(false);
                ps16.gameObject.SetActive(false);

                callMenu();
            }
        }

    }

    /// <summary>
    /// Counts a positive howerTime down. On the frame it crosses zero it calls
    /// returnToOriginPosition, whose guard accepts the small non-positive value left here; at 0.75
    /// seconds and 60 frames per second that is about 45 frames.
    /// </summary>
    private void waitUntilReturn() {

        if (howerTime <= 0) {
            return;
        }

        howerTime -= Time.deltaTime;

        if (howerTime <= 0) {
            returnToOriginPosition();
        }

    }

    /// <summary>
    /// Return delay: a positive value counts down, -1 means idle, and the initial 0 also leaves
    /// waitUntilReturn idle.
    /// </summary>
    float howerTime;

    /// <summary>
    /// True until the first real pick calls destroyTutorial; after that the demo never restarts.
    /// </summary>
    private bool tutorialRun = true;
    /// <summary>
    /// Restarts the demo every 5 seconds. _timer starts at 5, so the first demo begins on the first
    /// frame.
    /// </summary>
    private void updateTutorial() {

        if (!tutorialRun)
        {
            return;
        }

        _timer += Time.deltaTime;

        if (_timer >= 5f)
        {
            _timer = 0;
            createTutorial();
        }

    }

    private float _timer = 5f;

    /// <summary>
    /// Runs only once. It cancels the tweens on the demo piece and on the hand (child 0 of this
    /// object), hides the hand and destroys the demo piece; the lock reset lets the real pick that
    /// follows start its tween.
    /// </summary>
    private void destroyTutorial()
    {

        if (!tutorialRun) {
            return;
        }

        _tweenLock = false;

        tutorialRun = false;

        if (tutorialPiece != null) {
            LeanTween.cancel(tutorialPiece);
         }

        if (transform.GetChild(0).gameObject != null) {
            LeanTween.cancel(transform.GetChild(0).gameObject);
        }

        transform.GetChild(0).gameObject.SetActive(false);
        Destroy(tutorialPiece);
        tutorialPiece = null;

    }

    /// <summary>
    /// Each cycle replaces the demo piece with a clone of piece 0, which is tray slot 0 after the
    /// shuffle. The clone's collider is off so raycasts cannot pick it, its image is half
    /// transparent and it waits at (-10, -10). The hand then moves to piece 0's tray spot, starting
    /// a chain of callbacks: scaleDownHand, pickTutorialPiece, leftPiece, hideShadow.
    /// </summary>
    private void createTutorial()
    {
        if (!tutorialRun)
        {
            return;
        }

        Destroy(tutorialPiece);
        tutorialPiece = Instantiate(_pieces[0]);
        tutorialPiece.GetComponent<BoxCollider2D>().enabled = false;

        tutorialPiece.transform.GetChild(1).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);

        tutorialPiece.transform.position = new Vector3(-10, -10, 0);

        transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(0).gameObject.transform.position = new Vector3(0, 0, -5);

        LeanTween.move(transform.GetChild(0).gameObject, new Vector3(puzzlePosition[0].x, puzzlePosition[0].y, -5), 1f).setOnComplete(scaleDownHand);
    }

    /// <summary>
    /// Each step of the chain first checks that the hand is still active, so a hidden hand ends the
    /// demo at whatever step it reached.
    /// </summary>
    private void scaleDownHand() {
        
        if (!transform.GetChild(0).gameObject.activeInHierarchy)
        {
            return;
        }

        LeanTween.scale(transform.GetChild(0).gameObject, new Vector3(.8f, .8f, .8f), .4f).setOnComplete(pickTutorialPiece);

    }

    /// <summary>
    /// The clone jumps under the hand and gets the same pick tween as a real piece, which also
    /// takes the tween lock until its scale tween ends. Hand and clone then glide together to piece
    /// 0's cell centre.
    /// </summary>
    private void pickTutorialPiece()
    {
        if (!transform.GetChild(0).gameObject.activeInHierarchy)
        {
            return;
        }

        tutorialPiece.transform.position = transform.GetChild(0).gameObject.transform.position;
        rotateAndScale(tutorialPiece);


        LeanTween.move(transform.GetChild(0).gameObject, puzzleCenters[0], 1f);
        LeanTween.move(tutorialPiece.gameObject, puzzleCenters[0], 1f).setOnComplete(leftPiece);
    }

    private void leftPiece()
    {
        if (!transform.GetChild(0).gameObject.activeInHierarchy)
        {
            return;
        }

        // The hand grows back to full size, showing the release before the fade.
        LeanTween.scale(transform.GetChild(0).gameObject, new Vector3(1f, 1f, 1f), .3f).setOnComplete(hideShadow);
    }

    /// <summary>
    /// Hides the clone's outline copy as a snap does, then fades hand and clone. The steps take
    /// about 4.05 seconds in all, so the chain ends before the next 5 second restart.
    /// </summary>
    private void hideShadow() {

        if (!transform.GetChild(0).gameObject.activeInHierarchy)
        {
            return;
        }

        tutorialPiece.transform.GetChild(2).gameObject.SetActive(false);

        LeanTween.alpha(transform.GetChild(0).gameObject, 0f, .3f).setDelay(.5f);
        LeanTween.alpha(tutorialPiece.gameObject, 0f, .75f).setDelay(.6f);

    }
}
