/*
 * Wraps libcashreg.dll for card-terminal operations. The constructor registers print, status and
 * continue callbacks. These raise PrintPointerEvent and StatusPointerEvent and answer from the
 * static ContinueTransaction flag. Purchase, Cancel, Refund, SetDatetime and
 * RunOperationOnTerminalSimple only build a request envelope. PurchaseOperation and ReversalLast
 * also send it through RunOperationOnTerminal, which serializes the request, calls the library and
 * parses the reply. SetPaths is static and needs no instance.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Resto.Front.Api.ObvoVel.External;
using Resto.Front.Api.ObvoVel.External.Enums;
using Resto.Front.Api.ObvoVel.External.JSON;
using Resto.Front.Api.ObvoVel.External.Structs;
using Resto.Front.Api.ObvoVel.Helpers;
using Resto.Front.Api.ObvoVel.Properties;

namespace Resto.Front.Api.ObvoVel
{
	internal class GarmeFenWrapper : IDisposable
	{
		/// <summary>
		/// Instance copy of the callback table; its delegates are bound to this object's methods.
		/// </summary>
		private LibraryConfiguration LibraryConfiguration;

		/// <summary>
		/// The copy last handed to the library. Dispose clears only the instance field, so the
		/// delegates that native code still holds stay referenced until the next registration.
		/// </summary>
		private static LibraryConfiguration RegisteredConfiguration;

		/// <summary>
		/// Shared by all instances: each constructor sets it true, each Dispose sets it false, and
		/// ContinuePointer reads it. Disposing one wrapper therefore makes every wrapper answer
		/// abort.
		/// </summary>
		public static bool ContinueTransaction;

		/// <summary>
		/// Decimal digits of the host restaurant's currency, read again on every access; for
		/// example, 2 gives the factor 100 used for minor units.
		/// </summary>
		private int exponent
		{
			get
			{
				return PluginContext.Operations.GetHostRestaurant().Currency.FormatInfo.CurrencyDecimalDigits;
			}
		}

		/// <summary>
		/// Resets the shared flag first, so any later continue callback from the library aborts,
		/// then clears the delegates of the instance table only.
		/// </summary>
		public void Dispose()
		{
			ContinueTransaction = false;
			LibraryConfiguration.Dispose();
			PluginContext.Log.Debug("GarmeFenWrapper disposed.");
		}

		/// <summary>
		/// Called by the native library through onContinuePtr while an operation runs to decide
		/// whether it may go on.
		/// </summary>
		public EnumContinueOperationAnswers ContinuePointer()
		{
			if (ContinueTransaction)
			{
				return EnumContinueOperationAnswers.CONTINUE_OPERATION;
			}
			return EnumContinueOperationAnswers.ABORT_OPERATION;
		}

		public GarmeFenWrapper()
		{
			// Set before registration, so the first continue callback answers continue.
			ContinueTransaction = true;
			PluginContext.Log.Debug("GarmeFenWrapper.LoadGarmeFenConfiguration :: started.");
			LibraryConfiguration = new LibraryConfiguration
			{
				onPrintPtr = PrintPointer,
				onStatusPtr = StatusPointer,
				onContinuePtr = ContinuePointer
			};
			// The assignment inside the call stores the same table in RegisteredConfiguration
			// before the library receives it.
			LibCashReg.ConfigureLibrary(RegisteredConfiguration = LibraryConfiguration);
			PluginContext.Log.Debug("Configuration to libcashreg.dll added.");
			PluginContext.Log.Debug("GarmeFenWrapper.LoadGarmeFenConfiguration :: finished.");
		}

		public delegate void StatusPointerDelegate(EnumOperationStatuses status);

		public event StatusPointerDelegate StatusPointerEvent;

		/// <summary>
		/// Native status callback; it logs the status and forwards it to subscribers, and does
		/// nothing more when there are none.
		/// </summary>
		private void StatusPointer(EnumOperationStatuses status)
		{
			PluginContext.Log.Debug($"StatusPointer : {status}");
			this.StatusPointerEvent?.Invoke(status);
		}

		public delegate void PrintPointerDelegate(string text);

		public event PrintPointerDelegate PrintPointerEvent;

		/// <summary>
		/// Copies exactly line.length bytes from native memory and decodes them as UTF-8, so no
		/// terminating zero is needed; a length of zero gives an empty string.
		/// </summary>
		private void PrintPointer(StringView line)
		{
			byte[] bytes = new byte[line.length];
			Marshal.Copy(line.ptr, bytes, 0, (int)line.length);
			string text = Encoding.UTF8.GetString(bytes);
			PluginContext.Log.Debug("PrintPointer :\n" + text);
			this.PrintPointerEvent?.Invoke(text);
		}

		/// <summary>
		/// Sends one folder as both the config and the log path. The string goes to unmanaged
		/// memory as ANSI for the call and is freed afterwards. Any failure is logged and
		/// swallowed, and simplePathDll appears only in log messages.
		/// </summary>
		public static void SetPaths(string pathDll, string simplePathDll)
		{
			PluginContext.Log.Debug("GarmeFenWrapper.SetPaths :: started.");
			IntPtr ptr = IntPtr.Zero;
			try
			{
				ptr = Marshal.StringToHGlobalAnsi(pathDll);
				StringView config_path = default(StringView);
				config_path.ptr = ptr;
				config_path.length = (uint)pathDll.Length;
				StringView logger_path = config_path;
				LibCashReg.SetPaths(config_path, logger_path);
			}
			catch (Exception ex)
			{
				PluginContext.Log.Error($"GarmeFenWrapper.SetPaths :: failed. {ex.Message}");
			}
			finally
			{
				// FreeHGlobal with IntPtr.Zero does nothing, so this also runs when allocation
				// failed.
				Marshal.FreeHGlobal(ptr);
			}
			PluginContext.Log.Debug("Path to cashreg_config.ini : .\\" + simplePathDll + "\\");
			PluginContext.Log.Debug("Path to cashreg logs       : .\\" + simplePathDll + "\\");
			PluginContext.Log.Debug("GarmeFenWrapper.SetPaths :: finished.");
		}

		/// <summary>
		/// Builds a request with a method only, for commands that take no params; the caller sends
		/// it through RunOperationOnTerminal.
		/// </summary>
		public RunOperationOnTerminalClass RunOperationOnTerminalSimple(EnumOperationOnTerminal operationOnTerminal)
		{
			PluginContext.Log.Debug($"GarmeFenWrapper.{operationOnTerminal} :: started.");
			RunOperationOnTerminalClass runOperationOnTerminalClass = new RunOperationOnTerminalClass
			{
				Method = operationOnTerminal
			};
			PluginContext.Log.Debug($"GarmeFenWrapper.{operationOnTerminal} :: finished.");
			return runOperationOnTerminalClass;
		}

		/// <summary>
		/// Builds a Purchase request without sending it. Amount is in minor units and truncated:
		/// with exponent 2, a sum of 123.456 times 100 is 12345.6, cast to int as 12345 and sent as
		/// "12345". A result beyond int range throws OverflowException.
		/// </summary>
		public RunOperationOnTerminalClass Purchase(decimal sum)
		{
			return new RunOperationOnTerminalClass
			{
				Method = EnumOperationOnTerminal.Transaction,
				ParamsJToken = JToken.FromObject(new PurchaseCancelOperationParameters
				{
					Operation = EnumOperations.Purchase,
					Amount = $"{(int)(sum * (int)Math.Pow(10.0, exponent))}",
					Currency = new PurchaseCancelOperationParametersCurrency
					{
						Code = Settings.Default.CurrencyCode,
						Name = Settings.Default.CurrencyName,
						Exp = $"{exponent}"
					}
				})
			};
		}

		/// <summary>
		/// Builds the purchase request and sends it; it returns whatever RunOperationOnTerminal
		/// returns, including null.
		/// </summary>
		public RunOperationOnTerminalClass PurchaseOperation(decimal sum)
		{
			PluginContext.Log.Debug("GarmeFenWrapper.Purchase :: started.");
			RunOperationOnTerminalClass runOperationOnTerminalClass = RunOperationOnTerminal(Purchase(sum));
			PluginContext.Log.Debug("GarmeFenWrapper.Purchase :: finished.");
			return runOperationOnTerminalClass;
		}

		/// <summary>
		/// Builds a Cancel request without sending it. The request also names the original RRN, and
		/// Amount and Amount original get the same minor-unit value from sum.
		/// </summary>
		public RunOperationOnTerminalClass Cancel(decimal sum, string RRN)
		{
			PluginContext.Log.Debug("GarmeFenWrapper.Cancel :: started.");
			RunOperationOnTerminalClass runOperationOnTerminalClass = new RunOperationOnTerminalClass
			{
				Method = EnumOperationOnTerminal.Transaction
			};
			runOperationOnTerminalClass.ParamsJToken = JToken.FromObject(new PurchaseCancelOperationParameters
			{
				Operation = EnumOperations.Cancel,
				Amount = $"{(int)(sum * (int)Math.Pow(10.0, exponent))}",
				Currency = new PurchaseCancelOperationParametersCurrency
				{
					Code = Settings.Default.CurrencyCode,
					Name = Settings.Default.CurrencyName,
					Exp = $"{exponent}"
				},
				Rrn = RRN,
				AmountOriginal = $"{(int)(sum * (int)Math.Pow(10.0, exponent))}"
			});
			PluginContext.Log.Debug("GarmeFenWrapper.Cancel :: finished.");
			return runOperationOnTerminalClass;
		}

		/// <summary>
		/// Same shape as Cancel with operation Refund; the caller sends it.
		/// </summary>
		public RunOperationOnTerminalClass Refund(decimal sum, string RRN)
		{
			PluginContext.Log.Debug("GarmeFenWrapper.Refund :: started.");
			RunOperationOnTerminalClass runOperationOnTerminalClass = new RunOperationOnTerminalClass
			{
				Method = EnumOperationOnTerminal.Transaction
			};
			runOperationOnTerminalClass.ParamsJToken = JToken.FromObject(new PurchaseCancelOperationParameters
			{
				Operation = EnumOperations.Refund,
				Amount = $"{(int)(sum * (int)Math.Pow(10.0, exponent))}",
				Currency = new PurchaseCancelOperationParametersCurrency
				{
					Code = Settings.Default.CurrencyCode,
					Name = Settings.Default.CurrencyName,
					Exp = $"{exponent}"
				},
				Rrn = RRN,
				AmountOriginal = $"{(int)(sum * (int)Math.Pow(10.0, exponent))}"
			});
			PluginContext.Log.Debug("GarmeFenWrapper.Refund :: finished.");
			return runOperationOnTerminalClass;
		}

		/// <summary>
		/// Builds and sends at once a Transaction request whose params hold only Operation
		/// ReversalLast, with no amount or RRN.
		/// </summary>
		public RunOperationOnTerminalClass ReversalLast()
		{
			PluginContext.Log.Debug("GarmeFenWrapper.ReversalLast :: started.");
			RunOperationOnTerminalClass result = RunOperationOnTerminal(new RunOperationOnTerminalClass
			{
				Method = EnumOperationOnTerminal.Transaction,
				ParamsJToken = JToken.FromObject(new PaymentOperationParameters
				{
					Operation = EnumOperations.ReversalLast
				})
			});
			PluginContext.Log.Debug("GarmeFenWrapper.ReversalLast :: finished.");
			return result;
		}

		/// <summary>
		/// Builds a SetDateTime request from local time without sending it; for example, 14:05:09
		/// becomes Time "140509".
		/// </summary>
		public RunOperationOnTerminalClass SetDatetime()
		{
			DateTime now = DateTime.Now;
			return new RunOperationOnTerminalClass
			{
				Method = EnumOperationOnTerminal.SetDateTime,
				ParamsJToken = JToken.FromObject(new DateTimeParameters
				{
					Date = now.ToString("yyMMdd"),
					Time = now.ToString("HHmmss")
				})
			};
		}

		/// <summary>
		/// Serializes the request, sends it as an ANSI StringView and parses the reply into a new
		/// envelope. Failures are logged at debug level and never rethrown. The result is null if
		/// the exchange broke before parsing; otherwise it is the parsed reply, even one whose
		/// Error is set.
		/// </summary>
		public RunOperationOnTerminalClass RunOperationOnTerminal(RunOperationOnTerminalClass operationOnTerminalRequest)
		{
			PluginContext.Log.Debug("GarmeFenWrapper.RunOperationOnTerminal :: started.");
			RunOperationOnTerminalClass runOperationOnTerminalClass = null;
			IntPtr requestPtr = IntPtr.Zero;
			try
			{
				string requestString = JsonConvert.SerializeObject(operationOnTerminalRequest);
				PluginContext.Log.Debug("GarmeFenWrapper.RunOperationOnTerminal :: RequestString\n" + requestString + ".");
				requestPtr = Marshal.StringToHGlobalAnsi(requestString);
				StringView command = new StringView
				{
					ptr = requestPtr,
					length = (uint)requestString.Length
				};
				StringView responseView = LibCashReg.RunOperationOnTerminal(command);
				string responseString = Marshal.PtrToStringAnsi(responseView.ptr, (int)responseView.length);
				PluginContext.Log.Debug("GarmeFenWrapper.RunOperationOnTerminal :: ResponseString\n" + responseString + ".");
				// Only JSON members are filled, so the reply's params land in ParamsJToken while
				// Params and ParamsAnswer stay null.
				runOperationOnTerminalClass = JsonConvert.DeserializeObject<RunOperationOnTerminalClass>(responseString);
				if (runOperationOnTerminalClass.Error != null)
				{
					// Thrown into the local catch, so callers never see it and must check Error on
					// the returned object themselves.
					throw new Exception($"{runOperationOnTerminalClass.Error.Code} {runOperationOnTerminalClass.Error.Message}");
				}
				PluginContext.Log.Debug("GarmeFenWrapper.RunOperationOnTerminal :: finished.");
			}
			catch (Exception ex)
			{
				PluginContext.Log.Debug("GarmeFenWrapper.RunOperationOnTerminal :: failed.");
				PluginContext.Log.Debug(ex.Message);
			}
			finally
			{
				// requestPtr stays zero if serialization or allocation failed, and then nothing is
				// freed.
				if (requestPtr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(requestPtr);
				}
			}
			return runOperationOnTerminalClass;
		}
	}
}
