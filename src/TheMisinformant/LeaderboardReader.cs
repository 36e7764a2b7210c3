using Godot;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text.Json.Serialization;
using System.Text.Json;

namespace TheMisinformant;

public partial class LeaderboardReader : RichTextLabel
{
    // List of classes that is the player entries in leaderboard. 
    private List<LeaderboardContent> _topTen = new List<LeaderboardContent>();
    public void LoadLeaderboard()
    {
        // The file LeaderboardManager writes: on Android and in exported builds in the writable user
        // folder, in the editor in the project resources.
        string path = (OS.GetName() == "Android" || !OS.HasFeature("editor"))  ? "user://leaderboard.json" : "res://Jalmera/leaderboard.json";
        try
        {
            // read the JSON file with content
            GD.Print("Checking if file exists...");
            if (FileAccess.FileExists(path))
            {
                GD.Print("File exists. Opening file...");
                using var file = FileAccess.Open(path, FileAccess.ModeFlags.Read);
                string json = file.GetAsText();
                file.Close();

                GD.Print("Deserializing JSON...");
                var jsonOptions = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true,
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                };
                // A blank file gives an empty list rather than a deserialization error, and a JSON
                // null gives an empty list too.
                if (!string.IsNullOrWhiteSpace(json))
                {
                    _topTen = JsonSerializer.Deserialize<List<LeaderboardContent>>(json, jsonOptions) ?? new List<LeaderboardContent>();
                }
                else
                {
                    _topTen = new List<LeaderboardContent>();
                    GD.Print("JSON file is empty, initializing empty leaderboard.");
                }

                GD.Print($"Leaderboard loaded successfully. Entries: {_topTen.Count}");
            }
            else
            {
                Text = "No entries in top 10.";
                GD.Print("No entries in top 10.");
                _topTen = new List<LeaderboardContent>(); // Initialize an empty list if file is missing.
            }
        }

        catch (Exception e)
        {
            this.Text = "Error loading leaderboard: " + e.Message;
            GD.PrintErr("Error loading leaderboard: " + e.Message);
            _topTen = new List<LeaderboardContent>(); // If it fails, start with an empty leaderboard
        }

        SortTopTen();  // Sorting the leaderboard
    }
    private void SortTopTen()
    {
        // Only keep one entry per name, then sort by year, month and name.
        _topTen = _topTen
            .GroupBy(e => e.Name)
            .Select(g => g.First())
            .OrderByDescending(e => e.Year)
            .ThenByDescending(e => e.Month)
            .ThenBy(e => e.Name)
            .ToList();
        // Sorting if there are more than 10 
        if (_topTen.Count > 10)
        {
            _topTen = _topTen
                .Take(10)
                .ToList();
        }
        // Update the text
        GD.Print("Sorted leaderboard:");
        foreach (var entry in _topTen)
        {
            // Month must be between 1 and 12; a value of 0 or 13 from the file throws
            // IndexOutOfRangeException here.
            GD.Print($"{entry.Name}: Year {entry.Year}, {monthNames[entry.Month - 1]}");
        }
        UpdateLeaderboardText();
    }
    
    // Update text.
    private void UpdateLeaderboardText()
    {
        // Lines are appended to the existing text, so a message set earlier stays above them and a
        // second load adds the list again.
        for (int i = 0; i < _topTen.Count; i++)
        {
            var entry = _topTen[i];
            this.Text += $"{i + 1}. {entry.Name}: Year {entry.Year}, {monthNames[entry.Month - 1]}\n";
        }
    }
    private readonly string[] monthNames = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

    // setting up class to match the JSON
    public class LeaderboardContent
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("year")]
        public int Year { get; set; }

        [JsonPropertyName("month")]
        public int Month { get; set; }
    }
}
