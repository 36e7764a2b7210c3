/*
 * Loads a JSON array of article records from the project resources when the node becomes ready,
 * converts each entry into an Article, and prints how many fall into each type and difficulty. All
 * work happens in _Ready: a missing file or a top-level value that is not an array ends it early
 * with a printed message. Counts are kept only for types Fact, Edit and Disinformation at
 * difficulties 1 to 3.
 */
using Godot;
using System;
using System.Collections.Generic;

public class Article
{
    public int Id { get; set; }

    public string Title { get; set; }

    public string Content { get; set; }

    public int Difficulty { get; set; }

    public string Type { get; set; } // Disinformation, Edit, Fact

    public int Clickbait { get; set; }
}

public partial class CounterScript : Node2D
{
    public override void _Ready()
    {
        string filePath = "res://Jalmera/articles.json";

        // Read and parse JSON file
        if (!FileAccess.FileExists(filePath))
        {
            GD.Print("JSON file not found!");
            return;
        }

        string jsonText = FileAccess.GetFileAsString(filePath);
        var jsonData = Json.ParseString(jsonText);

        // The pattern test rejects a null, object or scalar result and binds jsonArray for the
        // loop.
        if (jsonData.Obj == null || !(jsonData.Obj is Godot.Collections.Array jsonArray))
        {
            GD.Print("Failed to parse JSON!");
            return;
        }

        // Convert JSON array to a list of Article objects
        List<Article> articles = new List<Article>();
        foreach (var item in jsonArray)
        {
            // Each element must be a dictionary holding all six keys; numeric fields are unboxed
            // as long, then narrowed to int.
            Godot.Collections.Dictionary json_article = (Godot.Collections.Dictionary)item;
            Article article = new Article
            {
                Id = (int)(long)json_article["id"],
                Title = json_article["title"].ToString(),
                Content = json_article["content"].ToString(),
                Difficulty = (int)(long)json_article["difficulty"],
                Type = json_article["type"].ToString(),
                Clickbait = (int)(long)json_article["clickbait"]
            };

            articles.Add(article);
        }

        // Dictionary to store counts
        var articleStats = new Dictionary<string, Dictionary<int, int>>
        {
            { "Fact", new Dictionary<int, int> { { 1, 0 }, { 2, 0 }, { 3, 0 } } },
            { "Edit", new Dictionary<int, int> { { 1, 0 }, { 2, 0 }, { 3, 0 } } },
            { "Disinformation", new Dictionary<int, int> { { 1, 0 }, { 2, 0 }, { 3, 0 } } }
        };

        // Count articles
        foreach (var article in articles)
        {
            // Both checks guard the increment, so an article typed "Opinion" or with difficulty 4
            // is skipped instead of throwing.
            if (articleStats.ContainsKey(article.Type) && articleStats[article.Type].ContainsKey(article.Difficulty))
            {
                articleStats[article.Type][article.Difficulty]++;
            }
        }

        // Print results
        foreach (var type in articleStats.Keys)
        {
            GD.Print($"{type} Articles:");
            foreach (var difficulty in articleStats[type])
            {
                GD.Print($"  Difficulty {difficulty.Key}: {difficulty.Value}");
            }
        }
    }

}
