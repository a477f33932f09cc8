/*
 * Keeps one XML configuration file open for reading and writing, so a typed config object can be
 * loaded once and saved back in place. TryOpen opens the file, retrying until a timeout, and
 * LoadConfig then deserializes it with the serializer the derived class supplies. An empty or
 * unreadable file yields CreateDefault instead. Save writes only while the stream is open and
 * writable, so TryOpen must succeed first; disposing closes the stream, after which Save does
 * nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;

namespace Melvimex.Core.Config;

public abstract class MelvimexConfigLoader<IConfig> : IConfigLoader<IConfig>, IDisposable where IConfig : class
{
  #region private fields

  private readonly string _path;

  private IConfig? _config;
  private FileStream? _stream;

  #endregion

  #region ctor

  protected MelvimexConfigLoader(string path)
  {
    this._path = path;
  }

  #endregion

  #region public properties

  /// <summary>
  /// While nothing is loaded, each read returns a fresh CreateDefault instance that the loader does
  /// not store.
  /// </summary>
  public IConfig Config => _config ?? CreateDefault();
  public bool IsOpen => _stream?.CanWrite == true;

  void IDisposable.Dispose()
  {
    if (_stream != null)
    {
      _stream.Close();
      _stream.Dispose();
      _stream = null;
    }
  }

  #endregion

  #region public functions

  public void Save(bool ignoreSpecifiedRegistryKeyValues = false)
  {
    if (this.IsOpen)
    {
      try
      {
        var xmlSerializer = GetSerializer(ignoreSpecifiedRegistryKeyValues);
        // Rewinds so the XML overwrites the file from its start rather than being appended after
        // the content LoadConfig already read.
        this._stream!.Position = 0;
        xmlSerializer.Serialize(this._stream, this._config);

        // Set new stream length. If new content is shorter than the original
        // the old rest would be still there
        this._stream.SetLength(this._stream.Position);

        OnSave(this._config!);
        return;
      }
      catch (System.Exception exception)
      {
        // Failures are logged and not rethrown, and OnSave is skipped for them.
        MelvimexCore.Get<ILogger>().LogException(exception);
      }
    }
  }

  public bool TryOpen(TimeSpan timeout, bool createIfNotExists = true)
  {
    var stopWatch = new Stopwatch();
    stopWatch.Start();

    // Any exception in an attempt is retried after a 50 ms pause until the timeout elapses, e.g. a
    // 1 second timeout allows roughly twenty attempts, while a zero timeout allows one.
    while (true)
    {
      try
      {
        if (createIfNotExists)
        {
          string? path = Path.GetDirectoryName(_path);
          Directory.CreateDirectory(path!);
        }
        else if (!File.Exists(_path))
        {
          // A missing file with creation disabled returns false at once, without retrying and
          // without setting a default config.
          return false;
        }

        _stream = new FileStream(_path, createIfNotExists ? FileMode.OpenOrCreate : FileMode.Open, FileAccess.ReadWrite);
        LoadConfig();

        return true;
      }
      catch
      {
        if (stopWatch.Elapsed < timeout)
        {
          Thread.Sleep(50);
        }
        else
        {
          // After the timeout the loader holds a default config but no open stream, so Save does
          // nothing.
          this._config = CreateDefault();
          return false;
        }
      }
    }
  }

  #endregion

  #region private functions

  private void LoadConfig()
  {
    if (this._stream!.Length > 0)
    {
      try
      {
        // The reader is not disposed, so the underlying stream stays open for Save.
        var reader = new StreamReader(this._stream);
        var data = reader.ReadToEnd();

        // reading the content as a string first avoids encoding issues (e.g. a UTF-8 BOM) in the XML that may appear when reading/writing the file
        using (var stringReader = new StringReader(data))
        {
          var xmlSerializer = GetSerializer();
          // A root of another type gives null through the as-cast, which Config then replaces with
          // a default.
          this._config = xmlSerializer.Deserialize(stringReader) as IConfig;
        }
      }
      catch
      {
        this._config = CreateDefault();
      }
    }
    else
    {
      this._config = CreateDefault();
    }
  }

  #endregion

  #region Abstract functions

  protected abstract IConfig CreateDefault();
  protected abstract XmlSerializer GetSerializer(bool ignoreSpecifiedRegistryKeyValues = false);
  protected abstract void OnSave(IConfig config);

  #endregion
}
