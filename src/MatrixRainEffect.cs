using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;

/// <summary>
/// Procedural Matrix-style digital rain background.
///
/// How it works:
/// - The screen width is divided into vertical columns.
/// - Each column is a TextMeshProUGUI object with multiple random characters stacked inside it.
/// - Columns fall downward at random speeds.
/// - The leading character is white, and the trailing characters fade from bright green to darker green.
/// - Characters inside falling columns mutate over time to create a glitchy digital rain effect.
/// </summary>
public class MatrixRainEffect : MonoBehaviour
{
    /// <summary>
    /// Runtime information for one falling column.
    /// </summary>
    private class Column
    {
        // The RectTransform controls where the column appears on screen and how it moves.
        public RectTransform rect;

        // The TextMeshProUGUI component that draws the characters.
        public TextMeshProUGUI text;

        // Pixels per second downward.
        public float speed;

        // Number of characters currently displayed in this column.
        public int length;

        // Array of characters used to rebuild the text each frame.
        public char[] chars;
    }

    [Header("Characters")]
    // Characters that may appear in the rain. The Japanese Katakana text adds the iconic Matrix flavor.
    [TextArea]
    [SerializeField]
    private string characterPool =
        "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789アイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワ";

    [Header("Appearance")]
    // Font size for each random character.
    [SerializeField]
    private float fontSize = 22f;

    // Horizontal distance between columns, as a multiple of font size.
    [SerializeField]
    private float columnSpacingMultiplier = 1.7f;

    // Vertical distance between characters inside a column.
    [SerializeField]
    private float lineSpacing = 1.05f;

    [Header("Movement")]
    // Slowest downward speed for a column, in pixels per second.
    [SerializeField]
    private float minSpeed = 170f;

    // Fastest downward speed for a column, in pixels per second.
    [SerializeField]
    private float maxSpeed = 380f;

    // Minimum number of characters in a rain stream.
    [SerializeField]
    private int minLength = 12;

    // Maximum number of characters in a rain stream.
    [SerializeField]
    private int maxLength = 28;

    [Header("Animation")]
    // How many random characters mutate in each rain stream per frame.
    [SerializeField]
    private int mutationsPerFrame = 2;

    [Header("References")]
    // The RectTransform that defines the background area. If empty, the script uses its own RectTransform.
    [SerializeField]
    private RectTransform container;

    // Optional: assign a font that fully supports Japanese characters. If empty, the prefab's font is kept.
    [SerializeField]
    private TMP_FontAsset font;

    // Prefab that is duplicated for every column.
    [SerializeField]
    private TextMeshProUGUI columnPrefab;

    // List of active falling columns.
    private readonly List<Column> columns = new List<Column>();

    // Cached background width.
    private float width;

    // Cached background height.
    private float height;

    // Actual horizontal spacing calculated from font size.
    private float columnSpacing;

    /// <summary>
    /// Unity calls Start once when the script becomes active.
    /// This creates the initial rain columns.
    /// </summary>
    private void Start()
    {
        // If no container was assigned in the Inspector, use the object this script is attached to.
        if (container == null)
        {
            container = GetComponent<RectTransform>();
        }

        // Read the actual size of the background image/container.
        width = container.rect.width;
        height = container.rect.height;

        // Convert font size into pixel distance between columns.
        columnSpacing = fontSize * columnSpacingMultiplier;

        // Calculate how many columns are needed to fill the full width.
        int columnCount = Mathf.CeilToInt(width / columnSpacing);

        // Spawn one column for each vertical slot across the screen.
        for (int i = 0; i < columnCount; i++)
        {
            SpawnColumn(i * columnSpacing);
        }
    }

    /// <summary>
    /// Creates one falling rain column at the requested horizontal position.
    /// </summary>
    private void SpawnColumn(float x)
    {
        // Duplicate the prefab TextMeshProUGUI object for this column.
        TextMeshProUGUI text = Instantiate(columnPrefab, container);

        // Assign the font if one was provided.
        if (font != null)
        {
            text.font = font;
        }

        // Apply visual settings.
        text.fontSize = fontSize;
        text.enableAutoSizing = false;
        text.enableWordWrapping = false;
        text.richText = true;
        text.horizontalAlignment = HorizontalAlignmentOptions.Center;
        text.verticalAlignment = VerticalAlignmentOptions.Top;

        // Cache the rectangle so this column can be moved every frame.
        RectTransform rect = text.rectTransform;
        rect.anchorMin = new Vector2(0f, 1f);
        rect.anchorMax = new Vector2(0f, 1f);
        rect.pivot = new Vector2(0.5f, 1f);

        // Randomize this column's behavior.
        int length = Random.Range(minLength, maxLength + 1);
        float speed = Random.Range(minSpeed, maxSpeed);

        Column column = new Column
        {
            rect = rect,
            text = text,
            speed = speed,
            length = length,
            chars = new char[length]
        };

        // Fill the column with random Matrix characters.
        for (int i = 0; i < length; i++)
        {
            column.chars[i] = RandomChar();
        }

        // Calculate the total height needed for this rain stream.
        float columnHeight = length * fontSize * lineSpacing;

        // Size the text box so the vertical stream has room to render.
        rect.sizeDelta = new Vector2(columnSpacing + 8f, columnHeight);

        // Place this column either above the screen or somewhere in the visible area.
        // Random startY prevents every column from falling at the same time.
        rect.anchoredPosition = new Vector2(x, Random.Range(-height, height));

        // Convert the character array into colored TMP rich text.
        BuildText(column);

        // Save this column for the update loop.
        columns.Add(column);
    }

    /// <summary>
    /// Picks one random character from the character pool.
    /// </summary>
    private char RandomChar()
    {
        return characterPool[Random.Range(0, characterPool.Length)];
    }

    /// <summary>
    /// Builds colored TextMeshPro text for one column.
    /// </summary>
    private void BuildText(Column col)
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < col.length; i++)
        {
            // Columns fall downward, so the last (bottom) character is white: it is the bright leading edge.
            if (i == col.length - 1)
            {
                sb.Append("<color=#FFFFFF>");
            }
            // The three characters above it are bright green.
            else if (i >= col.length - 4)
            {
                sb.Append("<color=#55FF55>");
            }
            // Higher characters use classic dark green.
            else
            {
                sb.Append("<color=#00AA00>");
            }

            // Add the current character.
            sb.Append(col.chars[i]);
            sb.Append("</color>");

            // Add a newline between stacked characters, but not after the last one.
            if (i < col.length - 1)
            {
                sb.Append('\n');
            }
        }

        col.text.text = sb.ToString();
    }

    /// <summary>
    /// Called once per frame by Unity.
    /// Moves columns downward and mutates characters.
    /// </summary>
    private void Update()
    {
        // Frame-independent movement: multiply by deltaTime so speed is consistent at any frame rate.
        float dt = Time.deltaTime;

        foreach (Column col in columns)
        {
            // Read the current position of this column's RectTransform.
            Vector2 pos = col.rect.anchoredPosition;

            // Move the column downward.
            pos.y -= col.speed * dt;
            col.rect.anchoredPosition = pos;

            // Calculate how tall the current text stream is.
            float columnHeight = col.length * fontSize * lineSpacing;

            // If the stream has fallen well below the visible background,
            // respawn it at the top with a new random size and speed.
            if (pos.y + columnHeight < -height)
            {
                col.length = Random.Range(minLength, maxLength + 1);
                col.chars = new char[col.length];

                for (int i = 0; i < col.length; i++)
                {
                    col.chars[i] = RandomChar();
                }

                col.speed = Random.Range(minSpeed, maxSpeed);
                col.rect.sizeDelta = new Vector2(columnSpacing + 8f, col.length * fontSize * lineSpacing);
                col.rect.anchoredPosition = new Vector2(pos.x, height);
                BuildText(col);
            }
            else
            {
                // Mutate a few random characters every frame for the glitchy Matrix-rain look.
                for (int i = 0; i < mutationsPerFrame; i++)
                {
                    int index = Random.Range(0, col.length);
                    col.chars[index] = RandomChar();
                }

                BuildText(col);
            }
        }
    }
}
