using System;
using SoldeRa.Utilities;

namespace SoldeRa.Communication.Protocol.Handler
{
	/// <summary>
	/// Keeps the user system IO widget in step with the gateway. setWidget stores the SystemIO
	/// widget, and getCurrentStatus asks each of its entries to request its status. processResponse
	/// routes replies for application 0x101 by command name. Int and real replies also carry min
	/// and max bounds; string and bool replies carry only a value. Replies arriving before a widget
	/// is set are ignored.
	/// </summary>
	public class SystemIOProtocolHandler : AbstractProtocolHandler
	{
		SoldeRa.Widget.SystemIO system_io;
		public SystemIOProtocolHandler(XMLSocketHandler xmlsock_handler) : base(xmlsock_handler)
		{
		}

		protected override bool willProcess(string data)
		{
			// The quoted hex form "0x101" must appear exactly as written; a decimal app="257" in
			// the data would not match.
			if (data.IndexOf("app=\"0x101\"") >= 0)
			{
				return true;
			}
			return false;
		}
		public override void getCurrentStatus()
		{
			if (system_io != null)
			{
				for (int i = 0; i < system_io.ArrayContent.Count; i++)
				{
					// Every entry is cast to BasicSystemIO, so an entry of any other type throws
					// InvalidCastException here.
					SoldeRa.Widget.BasicSystemIO usio = (SoldeRa.Widget.BasicSystemIO)system_io.ArrayContent[i];
					usio.getStatus();
				}
			}
		}
		public override void setWidget(SoldeRa.Widget.AbstractWidget widget)
		{
			if (widget is SoldeRa.Widget.SystemIO)
			{
				system_io = (SoldeRa.Widget.SystemIO)widget;
			}
		}
		public override void processResponse(string data)
		{
			if (system_io != null) // make sure it is not null
			{
				// Only the command name is matched in lower case; the value keeps its case.
				String command = data.ToLower();
				if (command.IndexOf("cbusgetusersystemioint") >= 0 || command.IndexOf("cbussetusersystemioint") >= 0)
				{
					// Real values share the int path because that path also reads the min and max
					// bounds that SystemIOReal entries use.
					responseGetUSIOIntValue(data);
				}
				else if (command.IndexOf("cbusgetusersystemiostr") >= 0 || command.IndexOf("cbussetusersystemiostr") >= 0)
				{
					responseGetUSIOValue(data);
				}
				else if (command.IndexOf("cbusgetusersystemiobool") >= 0 || command.IndexOf("cbussetusersystemiobool") >= 0)
				{
					responseGetUSIOValue(data);
				}
				else if (command.IndexOf("cbusgetusersystemioreal") >= 0 || command.IndexOf("cbussetusersystemioreal") >= 0)
				{
					responseGetUSIOIntValue(data);
				}
			}
		}
		private void responseGetUSIOValue(String data)
		{
			String sio_index_str = getPropValue(data, "sio_index=");
			String val_str = getPropValue(data, "value=");
			if (sio_index_str != null)
			{
				// A non-numeric index throws FormatException; a missing index skips the update
				// entirely.
				int sio_index = Int32.Parse(sio_index_str);
				for (int i = 0; i < system_io.ArrayContent.Count; i++)
				{
					SoldeRa.Widget.BasicSystemIO usio = (SoldeRa.Widget.BasicSystemIO)system_io.ArrayContent[i];
					// Every entry with a matching index is updated, so duplicates all receive the
					// same value.
					if (usio.usio_var == sio_index)
					{
						usio.setValue(val_str);
					}
				}
			}

		}
		private void responseGetUSIOIntValue(String data)
		{
			String sio_index_str = getPropValue(data, "sio_index=");
			String val_str = getPropValue(data, "value=");
			String min_str = getPropValue(data, "min=");
			String max_str = getPropValue(data, "max=");
			if (sio_index_str != null)
			{
				int sio_index = Int32.Parse(sio_index_str);
				for (int i = 0; i < system_io.ArrayContent.Count; i++)
				{
					SoldeRa.Widget.BasicSystemIO usio = (SoldeRa.Widget.BasicSystemIO)system_io.ArrayContent[i];
					if (usio.usio_var == sio_index)
					{
						usio.setValue(val_str);
					}
					// Only real entries take bounds; a missing or unparsable min or max is
					// swallowed, leaving the previous bound in place, e.g. a null min_str raises
					// ArgumentNullException, which is caught.
					if (usio.usio_var == sio_index && system_io.ArrayContent[i] is SoldeRa.Widget.SystemIOReal)
					{
						try
						{
							((SoldeRa.Widget.SystemIOReal)usio).val_min = Double.Parse(min_str, System.Globalization.CultureInfo.InvariantCulture);
						}
						catch (Exception) 
						{ }
						try
						{
							((SoldeRa.Widget.SystemIOReal)usio).val_max = Double.Parse(max_str, System.Globalization.CultureInfo.InvariantCulture);
						}
						catch (Exception)
						{ }
					}
				}
			}
		}
	}
}
