/*
 * Exception type with no extra data beyond its type.
 */
using System;

namespace AltaLio;

public class GenerationStopperException : Exception
{
  public GenerationStopperException()
  {
  }
}
