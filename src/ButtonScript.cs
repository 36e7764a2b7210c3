using Godot;

public partial class ButtonScript : Node2D
{
    private readonly string[] _articleTextures = {
        "res://Zaldatia/Images/Background1.png",
        "res://Zaldatia/Images/Background2.png",
        "res://Zaldatia/Images/Background3.png"
    };
    /// <summary>
    /// Starts at -1 so the first LoadNextArticle call advances to index 0; with three entries the
    /// index runs 0, 1, 2, 0.
    /// </summary>
    private int _currentArticleIndex = -1;  // Keeps track of the current article

    [Export] public Sprite2D ArticleSprite { get; set; }  // Assign in Godot Editor
    [Export] public HBoxContainer ButtonContainer { get; set; }  // Assign in Godot Editor
    [Export] public HBoxContainer EditOptionsContainer { get; set; }  // Assign in Godot Editor


    public override void _Ready()
    {
        // AudioController.Instance must already exist when this node becomes ready, or this throws
        // before the first article loads.
        AudioController.Instance.PlayMusic("MenuMusic");
        // Start with the edit menu hidden
        EditOptionsContainer.Visible = false;

        // Load the first article immediately
        LoadNextArticle();

        // Debug prints
        GD.Print("ArticleSprite assigned: ", ArticleSprite != null);
        GD.Print("ButtonContainer assigned: ", ButtonContainer != null);
        GD.Print("EditOptionsContainer assigned: ", EditOptionsContainer != null);
        GD.Print("Number of articles: ", _articleTextures.Length);
    }

    private void LoadNextArticle()
    {
        
        GD.Print("Ääni testi");
        // Guards the modulo below, which would divide by zero on an empty array.
        if (_articleTextures.Length == 0) return; // No articles available

        // Cycle through articles
        _currentArticleIndex = (_currentArticleIndex + 1) % _articleTextures.Length;
        // GD.Load caches resources, so cycling back to an earlier image reuses the loaded texture.
        Texture2D texture = GD.Load<Texture2D>(_articleTextures[_currentArticleIndex]);

        // Set the new texture
        if (texture != null)
        {
            ArticleSprite.Texture = texture;
        }
        else
        {
            // On a failed load the index has still advanced and the previous texture stays shown.
            GD.PrintErr("Failed to load texture: " + _articleTextures[_currentArticleIndex]);
        }
    }

    /// <summary>
    /// The two button rows are always shown mutually exclusively: true shows edit options and hides
    /// the main buttons.
    /// </summary>
    private void ToggleEditButtons(bool show)
    {
        ButtonContainer.Visible = !show;
        EditOptionsContainer.Visible = show;
    }

    // Called when the "Accept" button is pressed
    private void OnAcceptPressed()
    {
        LoadNextArticle();
    }

    // Called when the "Reject" button is pressed
    private void OnRejectPressed()
    {
        LoadNextArticle();
    }

    // Called when the "Edit" button is pressed
    private void OnEditPressed()
    {
        ToggleEditButtons(true);  // Show edit options
    }

    // Called when an edit option (1, 2, or 3) is pressed
    private void OnEditOptionPressed()
    {
        // Accept, reject and every edit option all just advance the article; none records the
        // choice.
        LoadNextArticle(); // Move directly to the next article
        ToggleEditButtons(false); // Return to normal buttons
    }
}
