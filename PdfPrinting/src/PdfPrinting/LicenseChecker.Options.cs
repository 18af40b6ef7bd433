/*
 * Copies parsed command-line options from ParsedArguments into the static settings of
 * LicenseChecker, one option at a time in a fixed order. Each option name comes from a helper
 * decode call, and the code looks it up in ParsedArguments, treating a non-null result as "option
 * given". Some options are plain switches whose presence alone sets a field to true. Others pass
 * their text through helper converters into booleans, numbers or paper, color and font settings.
 * An option that is absent leaves its field unchanged, and any exception during the pass sends
 * control to one error handler that reports the message and calls ExitProcess.
 */
namespace PdfPrinting
{
	using System;

	internal sealed partial class LicenseChecker
	{
		/// <summary>
		/// Reads ParsedArguments, so it must be filled before this runs. If ParsedArguments is
		/// null, the first lookup throws, and the catch block below reports that like any other
		/// option error.
		/// </summary>
		private static void LoadOptions()
		{
			// The single try covers every option, so a failed conversion for any one option aborts
			// the rest of the pass instead of skipping only that option.
			try
			{
				// This check runs before all the others, so when this option is given, nothing
				// after it is read before ExitProcess is called.
				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708199, 1)] != null)
				{
					// The second argument is the message body; here it is the current value of
					// Output, while the error path below passes the exception text in the same
					// place.
					WriteMessage(LicenseChecker.MessageTypes.INFORMATION, Output, ConversionHost.Helpers.Helpers2.DecodeString(250978844, 'y', null, 5), ConversionHost.Helpers.Helpers2.DecodeString(250978841, '\u0018', null, 0));
					ConversionHost.Helpers.ExitProcess(1, 997, 972);
				}

				// For this switch and the next five, only the presence of the option matters: its
				// text is never read, and nothing here sets these fields back to false.
				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978598, '¯', null, 4)] != null)
					UsePdfA = true;

				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708974, 4)] != null)
					UsePdfX1a = true;

				if (ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(4, 'Ì', 538204478)] != null)
					UsePdfX3 = true;

				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978618, '\u000B', null, 1)] != null)
					AppName = ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978617, '¢', null, 2)];

				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978615, 'Ö', null, 8)] != null)
					LinearizeOutput = true;

				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708967, 4)] != null)
					addLinks = true;

				// Unlike its neighbours, this lookup has no presence check. inputDirectory is
				// always overwritten, so it takes whatever the indexer returns for a missing
				// option even if it was set earlier.
				inputDirectory = ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(4, '¤', 538204470)];

				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708936, 0)] != null)
					OutputFolder = ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708938, 2)];

				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708795, 4)] != null)
					OutputPath = ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708791, 8)];

				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708123, 8)] != null)
					ExtraFolder = ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708112, 3)];

				// Boolean options like this one use EvaluateStringFlag on the option text, so the
				// given value decides true or false rather than mere presence.
				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978525, '®', null, 6)] != null)
					IsVerbose = ConversionHost.Helpers.EvaluateStringFlag<string>(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978526, 'Ï', null, 5)], 827, 785);

				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978565, '\n', null, 8)] != null)
					createOutputFolder = ConversionHost.Helpers.EvaluateStringFlag<string>(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978571, 'ã', null, 6)], 249, 211);

				if (ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(2, '\u0016', 538204423)] != null)
					ShowBanner = ConversionHost.Helpers.EvaluateStringFlag<string>(ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(6, '^', 538204419)], 5, 47);

				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708786, 2)] != null)
					IncludeSubfolders = ConversionHost.Helpers.EvaluateStringFlag<string>(ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708789, 5)], 848, 890);

				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979225, 'A', null, 2)] != null)
					ConvertBookmarks = ConversionHost.Helpers.EvaluateStringFlag<string>(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979226, 'À', null, 1)], 382, 340);

				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708255, 7)] != null)
					AuthorName = ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708252, 4)];

				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979183, '\u001A', null, 3)] != null)
					ConvertHyperlinks = ConversionHost.Helpers.EvaluateStringFlag<string>(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979181, '?', null, 1)], 653, 679);

				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708236, 4)] != null)
					DocumentPassword = ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708238, 6)];

				if (ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(7, '¸', 538206158)] != null)
					UseCompression = ConversionHost.Helpers.EvaluateStringFlag<string>(ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(1, 'v', 538206152)], 578, 616);

				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979144, '\u009C', null, 5)] != null)
					IsDebug = ConversionHost.Helpers.EvaluateStringFlag<string>(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979145, '¦', null, 4)], 960, 1002);

				// The color text passes through FormatFileName before ParseColorType, so
				// ParseColorType sees the converted text, not the raw argument.
				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979167, 'Ô', null, 3)] != null)
					ParseColorType(ConversionHost.Helpers.FormatFileName<string>(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979164, '¯', null, 0)], '͢', 'ͪ'));

				// The DPI text is read as a double by ConvertToDouble and then turned into an int
				// by ToInt. A text that ConvertToDouble rejects ends the whole pass through the
				// catch block.
				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708350, 5)] != null)
					dpiX = ConversionHost.ToInt(DocumentHelpers.ConvertToDouble<string>(ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708349, 6)], 311, 278), 666, 701);

				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979115, '(', null, 4)] != null)
					dpiY = ConversionHost.ToInt(DocumentHelpers.ConvertToDouble<string>(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979111, '\u008B', null, 8)], 438, 407), 744, 719);

				if (ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(1, 'w', 538206161)] != null)
					disableScriptDebugger = ConversionHost.Helpers.EvaluateStringFlag<string>(ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(1, 'î', 538206161)], 149, 191);

				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708324, 2)] != null)
					displayErrorDialogOnEveryError = ConversionHost.Helpers.EvaluateStringFlag<string>(ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708320, 6)], 11, 33);

				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979130, 'º', null, 0)] != null)
					duplex = ConversionHost.Helpers.EvaluateStringFlag<string>(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979131, '\u0080', null, 1)], 676, 654);

				// The license key is stored as given, with no conversion or check in this method.
				if (ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(0, '¢', 538206136)] != null)
					LicenseKey = ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(4, 'g', 538206140)];

				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708293, 2)] != null)
					OutputExtension = ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708294, 1)];

				// jpegQuality can be set by two different options; this one is read first.
				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979082, 'ó', null, 1)] != null)
					jpegQuality = DocumentHelpers.GetLength<string>(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979085, 'Ã', null, 6)], 'Ʃ', 'ǯ');

				if (ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(4, '*', 538206135)] != null)
					IsSilent = ConversionHost.Helpers.EvaluateStringFlag<string>(ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(8, '¯', 538206139)], 693, 671);

				// Read after the earlier jpegQuality option, so if both are given, this option's
				// value is the one that remains.
				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979081, '\u0080', null, 2)] != null)
					jpegQuality = DocumentHelpers.GetLength<string>(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979082, '{', null, 1)], 'ƻ', 'ǽ');

				// The text goes straight to ParseImageCompression with no prior conversion, unlike
				// the color, orientation and paper-size options.
				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979092, '\u0013', null, 1)] != null)
					ParseImageCompression(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250979093, '<', null, 0)]);

				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978534, '«', null, 0)] != null)
					collate = ConversionHost.Helpers.EvaluateStringFlag<string>(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978534, '\u000C', null, 0)], 930, 904);

				if (ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(4, 'ë', 538206105)] != null)
					ParseFontEmbedding(ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(3, 'c', 538206110)]);

				if (ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(3, 'é', 538205806)] != null)
					ParseFontSubstitution(ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(4, 'ù', 538205801)]);

				// columnIndex and rowIndex are both filled from option text by
				// DocumentHelpers.GetLength.
				if (ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(5, '¹', 538205819)] != null)
					columnIndex = DocumentHelpers.GetLength<string>(ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(3, '¡', 538205821)], 'ǿ', 'ƹ');

				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708136, 3)] != null)
					rowIndex = DocumentHelpers.GetLength<string>(ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708136, 3)], '^', '\u0018');

				// Orientation and paper size, like color, pass through FormatFileName before their
				// Parse method sees them.
				if (ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(5, '\u0088', 538205763)] != null)
					ParsePaperOrientation(ConversionHost.Helpers.FormatFileName<string>(ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(3, '<', 538205765)], '«', '£'));

				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978477, '\u000E', null, 0)] != null)
					ParsePaperSize(ConversionHost.Helpers.FormatFileName<string>(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978472, '\u0081', null, 5)], 'ī', 'ģ'));

				// The four margins and the page height and width are each read as doubles. Each is
				// set on its own, so giving only some of them leaves the others at their previous
				// values.
				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708103, 6)] != null)
					MarginBottom = DocumentHelpers.ConvertToDouble<string>(ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708102, 7)], 611, 578);

				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978493, '\u0097', null, 4)] != null)
					MarginTop = DocumentHelpers.ConvertToDouble<string>(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978492, '\u0015', null, 5)], 10, 43);

				if (ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(4, 'Í', 538205783)] != null)
					MarginLeft = DocumentHelpers.ConvertToDouble<string>(ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(4, 'Ì', 538205783)], 129, 160);

				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708211, 3)] != null)
					MarginRight = DocumentHelpers.ConvertToDouble<string>(ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708210, 2)], 747, 714);

				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978480, 'E', null, 5)] != null)
					PageHeight = DocumentHelpers.ConvertToDouble<string>(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978481, 'V', null, 4)], 710, 743);

				if (ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(3, '\u0089', 538205733)] != null)
					PageWidth = DocumentHelpers.ConvertToDouble<string>(ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(6, 'ê', 538205728)], 3, 34);

				// OutputFileName, DefaultFileName and LicenseFilePath all store the result of
				// ToLowerText rather than the raw argument.
				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708776, 0)] != null)
					OutputFileName = ConversionHost.ToLowerText<string>(ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708780, 4)], 152, 'ç');

				// replaceOutputWithCopy is set to true whenever any one of these three path options is given.
				// Giving none of them leaves replaceOutputWithCopy at its previous value.
				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978560, '\u0096', null, 1)] != null)
				{
					DefaultFileName = ConversionHost.ToLowerText<string>(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978561, 'Ä', null, 0)], 90, '%');
					replaceOutputWithCopy = true;
				}

				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708766, 4)] != null)
				{
					LicenseFilePath = ConversionHost.ToLowerText<string>(ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708766, 4)], 199, '¸');
					replaceOutputWithCopy = true;
				}

				if (ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(7, 'Þ', 538204446)] != null)
				{
					// BackupFolder takes the raw text through Convert.ToString with no further
					// conversion.
					BackupFolder = Convert.ToString(ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(5, 'ø', 538204444)]);
					replaceOutputWithCopy = true;
				}

				// Convert.ToInt16 accepts only whole numbers from -32768 to 32767. A text such as
				// "40000" raises OverflowException and "12.5" raises FormatException. Either one
				// jumps to the catch block, which ends the run.
				if (ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978561, '\u0007', null, 4)] != null)
					ImageResolution = Convert.ToInt16(ParsedArguments[ConversionHost.Helpers.Helpers2.DecodeString(250978567, '\u0099', null, 2)]);

				// pdfaPart is read with the same Convert.ToInt16 call as ImageResolution, so the
				// same limits apply. A failure here comes after every earlier field in this method
				// has already been assigned.
				if (ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(7, 'Ë', 538204434)] != null)
					pdfaPart = Convert.ToInt16(ParsedArguments[ConversionHost.Helpers.DecodeStringFromAlt(3, '^', 538204438)]);

				// The presence check above means a value is always there, so Convert.ToString only
				// yields its text.
				if (ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708754, 4)] != null)
					inputFileName = Convert.ToString(ParsedArguments[ConversionHost.Helpers.DecodeString(null, 152708753, 7)]);
			}
			catch (Exception ex)
			{
				// Any parse failure ends up here. The exception message is reported and the process
				// ends, rather than go on with only part of the options read.
				WriteMessage(LicenseChecker.MessageTypes.ERROR, ex.Message, ConversionHost.Helpers.Helpers2.DecodeString(250978840, '\u0090', null, 1), ConversionHost.Helpers.Helpers2.DecodeString(250978843, '$', null, 2));
				// The error path ends with the same ExitProcess call as the early-exit option at
				// the top, so both routes leave this method the same way.
				ConversionHost.Helpers.ExitProcess(1, 997, 972);
			}
		}
	}
}
