/*
 * Keeps a best-tenure leaderboard in memory and in a JSON file. _Ready publishes the node as the
 * static Instance and loads the file, and any load failure leaves an empty list. Each load and
 * each added entry re-sorts the list by year, month, accuracy and name and cuts it to five, and
 * AddNewEntry then rewrites the file. Callers can ask IsTopTenCandidate before adding and render
 * the list into a label with UpdateLeaderboardText.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Json.Serialization;
using System.Linq;

namespace TheMisinformant;

public partial class LeaderboardManager : Node2D
{
    /// <summary>
    /// Set in _Ready, so it is null until this node has entered the tree, and a second instance
    /// would replace it.
    /// </summary>
    public static LeaderboardManager Instance { get; private set; }
	
    private List<LeaderboardContent> _topTen = new List<LeaderboardContent>();

	/// <summary>
	/// Indexed with Month - 1, so stored months must run from 1 to 12 or the sort log and display
	/// throw.
	/// </summary>
	private readonly string[] monthNames = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

	public class LeaderboardContent
	{
		[JsonPropertyName("name")]
		public string Name { get; set; }

		[JsonPropertyName("year")]
		public int Year { get; set; }

		[JsonPropertyName("month")]
		public int Month { get; set; }

		[JsonPropertyName("accuracy")]
		public int Accuracy { get; set; }
	}

	public override void _Ready()
	{
		Instance = this;
		LoadLeaderboard();
	}

	public void LoadLeaderboard()
	{
        // Determine the file path: res:// is read-only outside the editor, so exported builds use user://
    string filePath = OS.GetName() == "Android" || !OS.HasFeature("editor")
        ? "user://leaderboard.json" // Path for Android and exported builds, writable
        : "res://Jalmera/leaderboard.json"; // Path for the editor

		try
		{
			GD.Print("Checking if file exists...");
			if (FileAccess.FileExists(filePath))
			{
				GD.Print("File exists. Opening file...");
				var file = FileAccess.Open(filePath, FileAccess.ModeFlags.Read);
				string jsonContent = file.GetAsText();
				file.Close();

				GD.Print("Deserializing JSON...");
				// Configure JSON serialization options
				var jsonOptions = new JsonSerializerOptions
				{
					PropertyNameCaseInsensitive = true,
					Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping // Allow unsafe characters
				};

				// A blank file and a literal JSON null both give an empty list instead of failing.
				if (!string.IsNullOrWhiteSpace(jsonContent))
				{
					_topTen = JsonSerializer.Deserialize<List<LeaderboardContent>>(jsonContent, jsonOptions) 
							?? new List<LeaderboardContent>();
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
				GD.Print("No entries in top 10.");
				_topTen = new List<LeaderboardContent>();
			}
		}
		catch (Exception e)
		{
			// Unreadable files or bad JSON are logged and discarded, so the next save overwrites
			// them.
			GD.PrintErr("Error loading leaderboard: " + e.Message);
			_topTen = new List<LeaderboardContent>();
		}

		// Sort the leaderboard after loading
		SortTopTen();
	}

	private void SortTopTen()
	{
		// Sort by Year (desc), then by Month (desc), then by Accuracy (desc), and finally by Name (asc)
		_topTen = _topTen
			.OrderByDescending(entry => entry.Year)
			.ThenByDescending(entry => entry.Month)
			.ThenByDescending(entry => entry.Accuracy)
			.ThenBy(entry => entry.Name)
			.ToList();

		// Example: with six entries after an add, the shortest tenure falls off, or on equal
		// tenure the lower accuracy, then the later name.
		if (_topTen.Count > 5)
		{
			_topTen = _topTen.Take(5).ToList();
		}

		// Debugging: Print the sorted leaderboard
		GD.Print("Sorted leaderboard:");
		foreach (var entry in _topTen)
		{
			GD.Print($"{entry.Name}: Year {entry.Year}, {monthNames[entry.Month - 1]}");
		}
	}

    public void UpdateLeaderboardText(RichTextLabel content)
    {
        content.Text = ""; // Clear existing content

        // Rank numbers come from list position, which is the sorted order.
        for (int i = 0; i < _topTen.Count; i++)
        {
            var entry = _topTen[i];
            
            string entryText = $"{i + 1}. Name: {entry.Name}\n" +
                            $"    Tenure: Year {entry.Year}, {monthNames[entry.Month - 1]}\n" +
                            $"    Accuracy: {entry.Accuracy} %\n\n";

            content.Text += entryText;
        }
    }

	public bool IsTopTenCandidate(int year, int month)
	{
		// With fewer than five entries any tenure qualifies, even year 1 month 1.
		if (_topTen.Count < 5)
		{
			return true; // Leaderboard is not full
		}

		// Check if the tenure is greater than the lowest tenure in the leaderboard
		var lowestEntry = _topTen.OrderByDescending(entry => entry.Year)
								.ThenByDescending(entry => entry.Month)
								.ThenByDescending(entry => entry.Accuracy)
								.Last();
		// Example: against a lowest entry at year 2, month 5, year 2 month 6 qualifies but year 2
		// month 5 does not, since equal tenure is refused whatever the accuracy.
		return year > lowestEntry.Year || (year == lowestEntry.Year && month > lowestEntry.Month);
	}

	public void AddNewEntry(string name, int year, int month, int accuracy)
	{
		var newEntry = new LeaderboardContent
		{
			Name = name,
			Year = year,
			Month = month,
			Accuracy = accuracy
		};

		// The entry is added before trimming, so if it ranks sixth it is removed again and the
		// file is rewritten without it.
		_topTen.Add(newEntry);
		SortTopTen();
		SaveLeaderboard();
	}

	private void SaveLeaderboard()
	{
        // Determine the file path: res:// is read-only outside the editor, so exported builds use user://
        string filePath = OS.GetName() == "Android" || !OS.HasFeature("editor")
            ? "user://leaderboard.json" // Path for Android and exported builds, writable
            : "res://Jalmera/leaderboard.json"; // Path for the editor

		try
		{
			// Only the trimmed list is written, and Write mode replaces the old file contents.
			string jsonContent = JsonSerializer.Serialize(_topTen, new JsonSerializerOptions { WriteIndented = true });
			using var file = FileAccess.Open(filePath, FileAccess.ModeFlags.Write);
			file.StoreString(jsonContent);
			file.Close();
			GD.Print("Leaderboard saved successfully.");
		}
		catch (Exception e)
		{
			GD.PrintErr("Error saving leaderboard: " + e.Message);
		}
	}
}
