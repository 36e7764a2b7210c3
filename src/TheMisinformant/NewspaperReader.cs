/*
 * Loads article records from a JSON resource, sorts them into four pools by a difficulty value of
 * 1 to 4, and shows one article at a time as BBCode text in this label. Each shown article is
 * removed from its pool, so it does not come back until the pools are refilled. LoadArticles must
 * run before ShowNextArticle, which does nothing while the master list is empty. ShowNextArticle
 * draws a number from a window that rises with the month and year held in GameData, maps it to a
 * preferred pool and falls back to other pools when that one is empty. The chosen Id is written to
 * GameData.Instance.CurrentArticleId, and a successful load hands the full list to
 * GameData.Instance.Articles.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TheMisinformant;

public partial class NewspaperReader : RichTextLabel
{
    /// <summary>
    /// One record as deserialized from the JSON array; each JsonPropertyName ties a property to its
    /// lowercase key in the file.
    /// </summary>
    public class Article
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("title")]
        public string Title { get; set; }

        [JsonPropertyName("content")]
        public string Content { get; set; }

        /// <summary>
        /// Only the values 1 to 4 place an article in a pool. With any other value the article
        /// stays in _articles alone, where DisplayArticle can still find it by Id but
        /// ShowNextArticle never draws it.
        /// </summary>
        [JsonPropertyName("difficulty")]
        public int Difficulty { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("clickbait")]
        public int Clickbait {get; set;}

        [JsonPropertyName("accept")]
        public string Accept {get; set;}

        [JsonPropertyName("edit")]
        public string Edit {get; set;}
    }




    /// <summary>
    /// Master list, replaced whole by each successful deserialize; DisplayArticle looks articles up
    /// here by Id.
    /// </summary>
    private List<Article> _articles = new List<Article>();

    /// <summary>
    /// The pools hold the same Article objects as _articles. Shown articles are removed from a pool
    /// but never from the master list, so the pools shrink during play while _articles keeps every
    /// article.
    /// </summary>
    private List<Article> _easyArticles = new List<Article>();

    private List<Article> _mediumArticles = new List<Article>();

    private List<Article> _hardArticles = new List<Article>();

    private List<Article> _extremeArticles = new List<Article>();

    private MonthTimer monthTimer;
    private GameScene gameScene;
    private GameData gameData;
    

    public override void _EnterTree()
    {
        GD.Print("NewspaperReader entered tree.");
    }

    public override void _Ready()
    {
        GD.Print("NewspaperReader is ready.");

        gameScene = GetParent().GetParent().GetNode<GameScene>("GameScene");
        if (gameScene != null)
        {
            GD.Print("NewspaperReader found GameScene!!!!!!!!!!!!!!!!!!!!");
        }
        else
        {
            GD.PrintErr("NewspaperReader DID NOT FIND GameScene!!!!!!!!!!!!!!!!");
        }

        monthTimer = GetParent().GetParent().GetNode<MonthTimer>("GameScene/TopUI/BG/Calendar");
        if (monthTimer != null)
        {
            GD.Print("NewspaperReader found MonthTimer!");
        }
        else
        {
            GD.PrintErr("NewspaperReader DID NOT FIND MonthTimer!");
        }

        // Supplies monthNow and yearNow, which ShowNextArticle uses to place its random window.
        gameData = (GameData)GetNode("/root/GameData"); // Get the singleton instance
    }

    /// <summary>
    /// On a missing file or an exception, _articles keeps its previous contents. An empty JSON
    /// array replaces it with an empty list. Status and error text goes into the label's Text, so
    /// the player sees it.
    /// </summary>
    public void LoadArticles()
    {
        string filePath = "res://Jalmera/articles.json";
        
        try
        {
            GD.Print("Checking if file exists...");

            if (FileAccess.FileExists(filePath))
            {
                GD.Print("File exists. Opening file...");

                var file = FileAccess.Open(filePath, FileAccess.ModeFlags.Read);
                var json = file.GetAsText();
                file.Close();

                GD.Print("Deserializing JSON...");

                // Keys match regardless of case, on top of the names given by JsonPropertyName.
                var options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                };

                _articles = JsonSerializer.Deserialize<List<Article>>(json, options);

                if (_articles != null && _articles.Count > 0)
                {
                    GD.Print("Articles loaded successfully. Total articles: " + _articles.Count);
                    // The shared copy in GameData is only replaced when at least one article was
                    // read, so a failed or empty load leaves the old shared list in place.
                    GameData.Instance.Articles = _articles;
                }
                else
                {
                    Text = "No articles found.";
                    GD.Print("No articles found.");
                }
            }
            else
            {
                Text = "Article file not found.";
                GD.Print("Article file not found.");
            }
        }
        catch (Exception e)
        {
            Text = "Error loading articles: " + e.Message;
            GD.PrintErr("Error loading articles: " + e.Message);
        }

        // Runs on every path, including after an error. The pools are therefore rebuilt from
        // whatever _articles now holds, and ReloadArticlesIfTheyRunOut relies on this refill.
        SortArticlesByDifficulty();
    }

    private void SortArticlesByDifficulty()
    {
        GD.Print("Sorting articles by difficulty...");

        // Clearing first stops a reload from adding the same article to a pool twice.
        _easyArticles.Clear();
        _mediumArticles.Clear();
        _hardArticles.Clear();
        _extremeArticles.Clear();

        foreach (var article in _articles)
        {
            // For example, Difficulty 3 goes to the hard pool, while 0 or 5 matches no branch and
            // is left out of every pool.
            if (article.Difficulty == 1) { _easyArticles.Add(article); }
            else if (article.Difficulty == 2) { _mediumArticles.Add(article); }
            else if (article.Difficulty == 3) { _hardArticles.Add(article); }
            else if (article.Difficulty == 4) { _extremeArticles.Add(article); }
        }
        GD.Print("Articles sorted successfully.");
        GD.Print("Number of easy articles left: " + _easyArticles.Count);
        GD.Print("Number of medium articles left: " + _mediumArticles.Count);
        GD.Print("Number of hard articles left: " + _hardArticles.Count);
        GD.Print("Number of extreme articles left: " + _extremeArticles.Count);
    }

    /// <summary>
    /// Builds the label text as a bold title, a fixed italic line and the content. It also writes
    /// the Id to GameData again; this is the same value the callers in ShowNextArticle have just
    /// stored.
    /// </summary>
    private void DisplayArticle(int articleId)
    {
        GD.Print("Displaying article with ID: " + articleId);
        // Find returns the first match. If two articles share an Id, the first one in the list is
        // shown, even when the other one was drawn.
        var article = _articles.Find(a => a.Id == articleId);

        if (article != null)
        {
            Text = ("[b]" + article.Title + "[/b]" + "\n" + "[i]snerg[/i]" + "\n" + article.Content);
            GameData.Instance.CurrentArticleId = article.Id;
        }
        else
        {
            Text = "Article not found.";
            GD.Print("Article not found.");
        }
    }

    public void ShowNextArticle()
    {
        // Also ends the reload cycle: if reloading yields an empty list, ShowNextArticle returns
        // here instead of calling ReloadArticlesIfTheyRunOut again.
        if (_articles.Count == 0)
            return;

        GD.Print("Easy articles left: " + _easyArticles.Count);
        GD.Print("Medium articles left: " + _mediumArticles.Count);
        GD.Print("Hard articles left: " + _hardArticles.Count);
        GD.Print("Extreme articles left: " + _extremeArticles.Count);

        // Reload and show recurse into this method, which picks and shows the article, so this
        // call ends there instead of picking a second one over it.
        if (_easyArticles.Count == 0 && _mediumArticles.Count == 0 && _hardArticles.Count == 0 && _extremeArticles.Count == 0)
        {
            ReloadArticlesIfTheyRunOut();
            return;
        }

        //Random Time
        var rng = new Random();
        // The floor rises by 5 each month and by 60 each year after the first. For month 3 of year
        // 1 the floor is 15 and the ceiling 65. For month 1 of year 2 the floor is 65 and the
        // ceiling 115.
        int DifficultyFloor = 5 * gameData.monthNow + (gameData.yearNow - 1) * 60;
        GD.Print("DifficultyFloor calculated: " + DifficultyFloor);
        int DifficultyCeiling = 50 + DifficultyFloor;
        GD.Print("DifficultyCeiling calculated: " + DifficultyCeiling);

        // Random.Next excludes its upper bound, so the window covers 50 values. Month 3 of year 1
        // yields 15 to 64, which reaches only the easy and medium bands.
        int ArticleChance = rng.Next(DifficultyFloor, DifficultyCeiling);
        GD.Print("ArticleChance calculated: " + ArticleChance);

        // Article to go through
        Article nextArticle;


        // Bands: below 40 prefers easy, 40 to 64 medium, 65 to 99 hard, and 100 or more extreme.
        // Here the fallback order is easy, then medium, then hard. This band never draws an
        // extreme article; when those three pools are empty it reloads instead, which refills
        // every pool.
        if (ArticleChance < 40)
        {
            if (_easyArticles.Count > 0)
            {
                nextArticle = _easyArticles[rng.Next(_easyArticles.Count)];
                GameData.Instance.CurrentArticleId = nextArticle.Id;

                GD.Print("Next article ID: " + GameData.Instance.CurrentArticleId);
                GD.Print("Article difficulty: " + nextArticle.Difficulty);

                // The article is shown before it is removed. List.Remove matches this exact
                // object, since Article does not override Equals.
                DisplayArticle(GameData.Instance.CurrentArticleId); 
                _easyArticles.Remove(nextArticle);
            }
            else if (_easyArticles.Count == 0)
            {
                if (_mediumArticles.Count > 0)
                {
                    nextArticle = _mediumArticles[rng.Next(_mediumArticles.Count)];
                    GameData.Instance.CurrentArticleId = nextArticle.Id;

                    GD.Print("Next article ID: " + GameData.Instance.CurrentArticleId);
                    GD.Print("Article difficulty: " + nextArticle.Difficulty);

                    DisplayArticle(GameData.Instance.CurrentArticleId); 
                    _mediumArticles.Remove(nextArticle);          
                }
                else if (_mediumArticles.Count == 0)
                {
                    if (_hardArticles.Count > 0)
                    {
                        nextArticle = _hardArticles[rng.Next(_hardArticles.Count)];
                        GameData.Instance.CurrentArticleId = nextArticle.Id;
                    
                        GD.Print("Next article ID: " + GameData.Instance.CurrentArticleId);
                        GD.Print("Article difficulty: " + nextArticle.Difficulty);
                    
                        DisplayArticle(GameData.Instance.CurrentArticleId); 
                        _hardArticles.Remove(nextArticle);
                    }
                    else if (_hardArticles.Count == 0)
                    {
                        // Refills all pools from the file and draws again through ShowNextArticle.
                        // The outer call then falls out of the branch chain with nothing left to
                        // do.
                        ReloadArticlesIfTheyRunOut();
                    }
                }
            }
        }

        else if (ArticleChance >= 40 && ArticleChance < 65)
        {
            if (_mediumArticles.Count > 0)
            {
                nextArticle = _mediumArticles[rng.Next(_mediumArticles.Count)];
                GameData.Instance.CurrentArticleId = nextArticle.Id;
                
                GD.Print("Next article ID: " + GameData.Instance.CurrentArticleId);
                GD.Print("Article difficulty: " + nextArticle.Difficulty);
                
                DisplayArticle(GameData.Instance.CurrentArticleId); 
                _mediumArticles.Remove(nextArticle);
                
            }
            else if (_mediumArticles.Count == 0)
            {
                if (_easyArticles.Count > 0)
                {
                    nextArticle = _easyArticles[rng.Next(_easyArticles.Count)];
                    GameData.Instance.CurrentArticleId = nextArticle.Id;
                    
                    GD.Print("Next article ID: " + GameData.Instance.CurrentArticleId);
                    GD.Print("Article difficulty: " + nextArticle.Difficulty);
                    
                    DisplayArticle(GameData.Instance.CurrentArticleId); 
                    _easyArticles.Remove(nextArticle);
                }

                else if (_easyArticles.Count == 0)
                {
                    if (_hardArticles.Count > 0)
                    {
                        nextArticle = _hardArticles[rng.Next(_hardArticles.Count)];
                        GameData.Instance.CurrentArticleId = nextArticle.Id;
                        
                        GD.Print("Next article ID: " + GameData.Instance.CurrentArticleId);
                        GD.Print("Article difficulty: " + nextArticle.Difficulty);
                        
                        DisplayArticle(GameData.Instance.CurrentArticleId); 
                        _hardArticles.Remove(nextArticle);
                    }
                    else if (_hardArticles.Count == 0)
                    {
                        ReloadArticlesIfTheyRunOut();
                    }
                }
            }
        }
        
        else if (ArticleChance >= 65 && ArticleChance < 100)
        {
            if (_hardArticles.Count > 0)
            {
                nextArticle = _hardArticles[rng.Next(_hardArticles.Count)];
                GameData.Instance.CurrentArticleId = nextArticle.Id;
                
                GD.Print("Next article ID: " + GameData.Instance.CurrentArticleId);
                GD.Print("Article difficulty: " + nextArticle.Difficulty);
                
                DisplayArticle(GameData.Instance.CurrentArticleId); 
                _hardArticles.Remove(nextArticle);
            }
            else if (_hardArticles.Count == 0)
            {
                if (_mediumArticles.Count > 0)
                {
                    nextArticle = _mediumArticles[rng.Next(_mediumArticles.Count)];
                    GameData.Instance.CurrentArticleId = nextArticle.Id;
                
                    GD.Print("Next article ID: " + GameData.Instance.CurrentArticleId);
                    GD.Print("Article difficulty: " + nextArticle.Difficulty);
                
                    DisplayArticle(GameData.Instance.CurrentArticleId); 
                    _mediumArticles.Remove(nextArticle);
                }
                else if (_mediumArticles.Count == 0)
                {
                    if (_easyArticles.Count > 0)
                    {
                        nextArticle = _easyArticles[rng.Next(_easyArticles.Count)];
                        GameData.Instance.CurrentArticleId = nextArticle.Id;
                        
                        GD.Print("Next article ID: " + GameData.Instance.CurrentArticleId);
                        GD.Print("Article difficulty: " + nextArticle.Difficulty);
                        
                        DisplayArticle(GameData.Instance.CurrentArticleId); 
                        _easyArticles.Remove(nextArticle);
                    }

                    else if (_easyArticles.Count == 0)
                    {
                        ReloadArticlesIfTheyRunOut();
                    }
                }
            }
        }

        else if (ArticleChance >= 100)
        {
            if (_extremeArticles.Count > 0)
            {
                nextArticle = _extremeArticles[rng.Next(_extremeArticles.Count)];
                GameData.Instance.CurrentArticleId = nextArticle.Id;
                
                GD.Print("Next article ID: " + GameData.Instance.CurrentArticleId);
                GD.Print("Article difficulty: " + nextArticle.Difficulty);
                
                DisplayArticle(GameData.Instance.CurrentArticleId); 
                _extremeArticles.Remove(nextArticle);
            }
            else if (_extremeArticles.Count == 0)
            {
                if (_hardArticles.Count > 0)
                {
                    nextArticle = _hardArticles[rng.Next(_hardArticles.Count)];
                    GameData.Instance.CurrentArticleId = nextArticle.Id;
                
                    GD.Print("Next article ID: " + GameData.Instance.CurrentArticleId);
                    GD.Print("Article difficulty: " + nextArticle.Difficulty);
                
                    DisplayArticle(GameData.Instance.CurrentArticleId); 
                    _hardArticles.Remove(nextArticle);
                }
                else if (_hardArticles.Count == 0)
                {
                    if (_mediumArticles.Count > 0)
                    {
                        nextArticle = _mediumArticles[rng.Next(_mediumArticles.Count)];
                        GameData.Instance.CurrentArticleId = nextArticle.Id;
                    
                        GD.Print("Next article ID: " + GameData.Instance.CurrentArticleId);
                        GD.Print("Article difficulty: " + nextArticle.Difficulty);
                    
                        DisplayArticle(GameData.Instance.CurrentArticleId); 
                        _mediumArticles.Remove(nextArticle);
                    }
                    else if (_mediumArticles.Count == 0)
                    {
                        if (_easyArticles.Count > 0)
                        {
                            nextArticle = _easyArticles[rng.Next(_easyArticles.Count)];
                            GameData.Instance.CurrentArticleId = nextArticle.Id;
                            
                            GD.Print("Next article ID: " + GameData.Instance.CurrentArticleId);
                            GD.Print("Article difficulty: " + nextArticle.Difficulty);
                            
                            DisplayArticle(GameData.Instance.CurrentArticleId); 
                            _easyArticles.Remove(nextArticle);
                        }

                        else if (_easyArticles.Count == 0)
                        {
                            ReloadArticlesIfTheyRunOut();
                        }
                    }
                }
            }
        }      


    }

    /// <summary>
    /// Rereads the file rather than restoring from memory, then draws again. ShowNextArticle's
    /// empty-list check ends the cycle when the reload produces no articles.
    /// </summary>
    private void ReloadArticlesIfTheyRunOut()
   {
       LoadArticles();
       ShowNextArticle();
   }
}
