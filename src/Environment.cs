/*
 * The environment settings of the application, read from its env tags: those of each component
 * (date mode, century, idle time, the modes allowed), kept by the tag's ctl_idx, and those of the
 * whole client. Until a tag is read, each getter gives its default. getEncoding gives the ANSI
 * encoding: the locale's code page, or the one an env tag names.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace browserClient
{
	internal class Environment
	{
		private static Encoding encoding = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage);

		private readonly ClientManager clientManager;
		/// <summary> the settings of each component, by its index</summary>
		private readonly Hashtable environments = new Hashtable();
		private char decimalSeparator = '.';
		private bool changePoint;
		private int significantNumSize = 10;
		private String owner = "";
		private String system = "";
		private int debugLevel;
		private bool lowHigh = true;
		/// <summary> seconds; 0 means no recovery of the network</summary>
		private int bcRecoveryTime;
		private bool specialAnsiExpression;
		private bool specialExitCtrl;
		private bool specialCloseBCMainWinOnClosingTsk;

		protected internal Environment(ClientManager clientManager_)
		{
			clientManager = clientManager_;
		}

		/// <summary> Reads the next env tag.</summary>
		protected internal virtual void fillData()
		{
			XMLparser xmlParser = clientManager.getXMLParser();
			ArrayList tokensVector = MGData.getAttributes(xmlParser);
			EnvironmentDetails details = new EnvironmentDetails();
			int compIdx = 0;

			for (int j = 0; j < tokensVector.Count; j += 2)
			{
				string attribute = (string)tokensVector[j];
				string value = (string)tokensVector[j + 1];

				if (attribute.Equals(ConstInterface.MG_ATTR_CTL_IDX))
					compIdx = Int32.Parse(value);
				else if (attribute.Equals(ConstInterface.MG_ATTR_DATEMODE))
					details.dateMode = value[0];
				else if (attribute.Equals(ConstInterface.MG_ATTR_CENTURY))
					details.century = Int32.Parse(value);
				else if (attribute.Equals(ConstInterface.MG_ATTR_IDLETIME))
					details.idleTime = Int32.Parse(value);
				else if (attribute.Equals(ConstInterface.MG_ATTR_CRE_IN_MODIFY))
					details.createInModify = DisplayConvertor.toBoolean(value);
				else if (attribute.Equals(ConstInterface.MG_ATTR_UPD_IN_QUERY))
					details.updateInQuery = DisplayConvertor.toBoolean(value);
				else if (attribute.Equals(ConstInterface.MG_ATTR_DECIMAL))
					decimalSeparator = value[0];
				else if (attribute.Equals(ConstInterface.MG_ATTR_POINT_TRANSLATION))
					changePoint = DisplayConvertor.toBoolean(value);
				else if (attribute.Equals(ConstInterface.MG_ATTR_SIGNIFICANT_NUM_SIZE))
					significantNumSize = Int32.Parse(value);
				else if (attribute.Equals(ConstInterface.MG_ATTR_OWNER))
					owner = xmlParser.ChangeSpecial(value);
				else if (attribute.Equals(ConstInterface.MG_ATTR_SYSTEM))
					system = xmlParser.ChangeSpecial(value);
				else if (attribute.Equals(ConstInterface.MG_ATTR_DEBUG_MODE))
					debugLevel = Int32.Parse(value);
				else if (attribute.Equals(ConstInterface.MG_ATTR_LOWHIGH))
					lowHigh = DisplayConvertor.toBoolean(value);
				else if (attribute.Equals(ConstInterface.MG_ATTR_ENCODING))
					encoding = Encoding.GetEncoding(Int32.Parse(value));
				else if (attribute.Equals(ConstInterface.MG_ATTR_BROWSERCLIENT_RECOVERY_TIME))
					bcRecoveryTime = Int32.Parse(value);
				else if (attribute.Equals(ConstInterface.MG_ATTR_SPEACIAL_ANSI_EXP))
					specialAnsiExpression = DisplayConvertor.toBoolean(value);
				else if (attribute.Equals(ConstInterface.MG_ATTR_SPECIAL_EXITCTRL))
					specialExitCtrl = DisplayConvertor.toBoolean(value);
				else if (attribute.Equals(ConstInterface.MG_ATTR_CLOSE_BCMAINWIN_ON_CLOSING_TSK))
					specialCloseBCMainWinOnClosingTsk = DisplayConvertor.toBoolean(value);
				else
					clientManager.writeErrorToLog("in Environment.fillData(): unknown attribute: " + attribute);
			}
			environments[compIdx] = details;
		}

		/// <summary> the ANSI encoding</summary>
		internal static Encoding getEncoding()
		{
			return encoding;
		}

		private EnvironmentDetails getDetails(int compIdx)
		{
			EnvironmentDetails details = (EnvironmentDetails)environments[compIdx];
			return (details != null ? details : new EnvironmentDetails());
		}

		/// <summary> 'E' Europe, 'A' American, 'S' Scandinavian, 'B' Buddhist</summary>
		protected internal virtual char getDateMode(int compIdx)
		{
			return getDetails(compIdx).dateMode;
		}

		/// <summary> the first year of the hundred that a two digit year falls in</summary>
		protected internal virtual int getCentury(int compIdx)
		{
			return getDetails(compIdx).century;
		}

		/// <summary> seconds; 0 means no idle timer</summary>
		protected internal virtual int getIdleTime(int compIdx)
		{
			return getDetails(compIdx).idleTime;
		}

		protected internal virtual bool allowCreateInModifyMode(int compIdx)
		{
			return getDetails(compIdx).createInModify;
		}

		protected internal virtual bool allowUpdateInQueryMode(int compIdx)
		{
			return getDetails(compIdx).updateInQuery;
		}

		protected internal virtual char getDecimal()
		{
			return decimalSeparator;
		}

		/// <summary> whether the decimal point key types the decimal separator</summary>
		protected internal virtual bool getChangePoint()
		{
			return changePoint;
		}

		/// <summary> the bytes of a number that are significant</summary>
		protected internal virtual int getSignificantNumSize()
		{
			return significantNumSize;
		}

		protected internal virtual String getOwner()
		{
			return owner;
		}

		protected internal virtual String getSystem()
		{
			return system;
		}

		protected internal virtual int getDebugLevel()
		{
			return debugLevel;
		}

		/// <summary> whether the numbers and chars in the expressions' data come low byte first</summary>
		protected internal virtual bool getLowHigh()
		{
			return lowHigh;
		}

		protected internal virtual int getBCRecoveryTime()
		{
			return bcRecoveryTime;
		}

		protected internal virtual void setBCRecoveryTime(int bcRecoveryTime_)
		{
			bcRecoveryTime = bcRecoveryTime_;
		}

		protected internal virtual bool getSpecialAnsiExpression()
		{
			return specialAnsiExpression;
		}

		protected internal virtual bool getSpecialExitCtrl()
		{
			return specialExitCtrl;
		}

		protected internal virtual bool getSpecialCloseBCMainWinOnClosingTsk()
		{
			return specialCloseBCMainWinOnClosingTsk;
		}

		/// <summary> the settings of one component</summary>
		private class EnvironmentDetails
		{
			internal char dateMode = 'E';
			internal int century = 1920;
			internal int idleTime;
			internal bool createInModify = true;
			internal bool updateInQuery;
		}
	}
}
