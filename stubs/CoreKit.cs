// Stand-in for the host application's TELTATRO.CoreKit: only the members the kit calls.
namespace TELTATRO.CoreKit;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;

public interface IUrl
{
	string OpenAs { get; }
	object Tag { get; }
	string NameWithoutExtension { get; }
	bool HasExtensionIn(params string[] extensions);
	string GetFileName();
	bool DoesFileExist();
	string ToFileSystemPath();
}

public enum UrlParseOptions
{
	None
}

/// <summary>
/// A file path; "app:NAME" is NAME in the application's folder.
/// </summary>
public class Url : IUrl, IComparable<Url>
{
	private readonly string _path;

	public Url(string path)
	{
		_path = path.StartsWith("app:") ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.Substring(4)) : Path.GetFullPath(path);
	}

	public Url(string path, UrlParseOptions options, UriKind kind) : this(path)
	{
	}

	public string Name
	{
		get { return Path.GetFileName(_path); }
	}

	public string Title { get; set; }

	public string OpenAs { get; set; }

	public object Tag { get; set; }

	public string NameWithoutExtension
	{
		get { return Path.GetFileNameWithoutExtension(_path); }
	}

	public bool HasExtensionIn(params string[] extensions)
	{
		return extensions.Any(x => string.Equals(Path.GetExtension(_path), x, StringComparison.OrdinalIgnoreCase));
	}

	public string GetFileName()
	{
		return Name;
	}

	public bool DoesFileExist()
	{
		return File.Exists(_path);
	}

	public string ToFileSystemPath()
	{
		return _path;
	}

	public int CompareTo(Url other)
	{
		return string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
	}
}

public class UrlList : List<Url>
{
	public void SortOnTitle()
	{
		Sort((a, b) => string.Compare(a.Title, b.Title, StringComparison.CurrentCulture));
	}
}

public class StringList : List<string>
{
}

/// <summary>
/// The host's translated string tables are not here, so every lookup gives the text passed in.
/// </summary>
public abstract class StringManager
{
	public static string Get(Type table, int id, string text)
	{
		return text;
	}

	public static string Get(StringList languages, Type table, int id, string text)
	{
		return text;
	}

	public static string GetSL(Type table, int id, string text)
	{
		return text;
	}
}

public interface IOperationManager
{
}

public class ViewModelBase : INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;

	public ViewModelBase ParentModel { get; set; }

	public IOperationManager OperationManager { get; set; }

	protected void OnPropertyChanged(string name)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}

	/// <summary>
	/// Applies the new value and raises the change only when it differs from the old one.
	/// </summary>
	protected void SetProperty<T>(string name, T oldValue, T newValue, Action<T> apply)
	{
		if (EqualityComparer<T>.Default.Equals(oldValue, newValue))
			return;
		apply(newValue);
		OnPropertyChanged(name);
	}
}

public class ViewModelCollection<T> : ObservableCollection<T>
{
}

public static class Value
{
	public static bool IsNullOrEmpty(string value)
	{
		return string.IsNullOrEmpty(value);
	}
}

public class FileSystem
{
	public static FileSystem Shared { get; } = new FileSystem();

	/// <summary>
	/// The user's data folder: TELTATRO_USER_DATA when set, else TELTATRO under the user's
	/// application data.
	/// </summary>
	public static string UserDataFolder
	{
		get
		{
			string folder = Environment.GetEnvironmentVariable("TELTATRO_USER_DATA");
			return string.IsNullOrEmpty(folder) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TELTATRO") : folder;
		}
	}

	public bool TryCopyFile(IUrl from, IUrl to)
	{
		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(to.ToFileSystemPath()));
			File.Copy(from.ToFileSystemPath(), to.ToFileSystemPath());
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}
}

public enum Brand
{
	Standard,
	RoboHelp
}

public static class Branding
{
	/// <summary>
	/// The brand the host runs as, from TELTATRO_BRAND (a Brand name); Standard by default.
	/// </summary>
	public static Brand Name
	{
		get { return Enum.TryParse(Environment.GetEnvironmentVariable("TELTATRO_BRAND"), true, out Brand brand) ? brand : Brand.Standard; }
	}
}
