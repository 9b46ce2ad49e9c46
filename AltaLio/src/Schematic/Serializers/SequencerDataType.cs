/*
 * Sequencer settings kept as unvalidated text: direction defaults to empty and offset to "0".
 */
using System;
using System.Xml.Serialization;

namespace AltaLio.Schematic.Serializers;

[Serializable]
public class SequencerDataType
{
  private string _direction;
  private string _offset;

  public SequencerDataType()
  {
    Direction = string.Empty;
    Offset = "0";
  }

  public string Direction
  {
    get
    {
      return _direction;
    }
    set
    {
      _direction = value;
    }
  }

  public string Offset
  {
    get
    {
      return _offset;
    }
    set
    {
      _offset = value;
    }
  }
}
