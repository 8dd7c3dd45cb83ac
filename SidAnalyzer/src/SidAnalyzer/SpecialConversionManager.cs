using System.Collections.Generic;
using System.Globalization;
using System;
using Obtanix.SettingsConversion;
using Obtanix.Sid;
using Obtanix.SidAnalyzer;
using Obtanix.SidParameterMapper;

namespace Obtanix.SidAnalyzer
{
    /// <summary>
    /// Runs only for one target specification and performs conversions the map document cannot
    /// express: block reassignment, value renaming and a recalculated speed loss threshold. State
    /// in the index lists and the output block dictionary accumulates, so each instance is meant
    /// for one Process call; a second call would add duplicate keys and throw.
    /// </summary>
    class SpecialConversionManager
    {
        // Variables

        ConverterData _converterData;
        List<ISidDifference> _differences;
        SettingsConversionMap _mapDocument;
        ISettingsAccess2 _settingsAccess;
        IUserMessages _userMessages;

        /// <summary>
        /// Source and target parameter prefixes
        /// </summary>
        string sourceParameterPrefix = "ServiceToolDatabase.ConfigData.CfgLogicParams.DifferenceDetection";
        string targetParameterPrefix= "ServiceToolDatabase.ConfigData.CfgLogicParams.ARM";

        /// <summary>
        /// Source and target parameter suffixes (key) to store in a dictionary. The suffix names must be exactly the same in source and target
        /// The map direction must be target to source
        /// The source and target properties must not contain a parameter environment (i.e. [0], [1] etc.)
        /// </summary>
        Dictionary<string, string> parameterSuffixes = new Dictionary<string, string>
        {
            // source             target
            { "Input[0]", "Input[0]" },
            { "Input[1]", "Input[1]" },
            { "DifferenceAlarmLimit", "DifferenceLimit" },
            { "DifferenceAlarmTime", "DifferenceTime" }
        };

        /// <summary>
        /// Target parameter values (constant) to store in a dictionary. The values assigned must be exactly the same in target. 
        /// It is not necessary to couple in with the source value.
        /// The source and target properties must not contain a parameter environment (i.e. [0], [1] etc.)
        /// </summary>
        Dictionary<string, IConvertible> targetParameterConstantValues = new Dictionary<string, IConvertible>
        {           
            // target         value
            { "Input[2]", "Not Used" },
            { "BaseFunc", "Median" },
            { "FallbackFunc", "HSS" },
            { "DefaultFailedOutput", "0" },
        };

        /// <summary>
        /// Source and target Difference Detection output block values to store in an array that must be coupled in with the description. 
        /// Therefore, if a value is added or/and removed to/from the source array, the target array must follow.
        /// </summary>
        string[] sourceOutputBlockValues = new string[]
        {            
            "Difference Detection 1",
            "Difference Detection 2",
            "Difference Detection 3",
            "Difference Detection 4",
            "Difference Detection 5",
            "Difference Detection 6",
            "Difference Detection 7",
            "Difference Detection 8",
            "Difference Detection 9",
            "Difference Detection 10",
            "Difference Detection 11",
            "Difference Detection 12",
            "Difference Detection 13",
            "Difference Detection 14",
            "Difference Detection 15"
        };

        /// <summary>
        /// Must stay parallel to sourceOutputBlockValues: entry i of one pairs with entry i of the
        /// other, and both are indexed by block index 0 to 14.
        /// </summary>
        string[] targetOutputBlockValues = new string[]
        {
            "Analog RM 1 Difference Detected",
            "Analog RM 2 Difference Detected",
            "Analog RM 3 Difference Detected",
            "Analog RM 4 Difference Detected",
            "Analog RM 5 Difference Detected",
            "Analog RM 6 Difference Detected",
            "Analog RM 7 Difference Detected",
            "Analog RM 8 Difference Detected",
            "Analog RM 9 Difference Detected",
            "Analog RM 10 Difference Detected",
            "Analog RM 11 Difference Detected",
            "Analog RM 12 Difference Detected",
            "Analog RM 13 Difference Detected",
            "Analog RM 14 Difference Detected",
            "Analog RM 15 Difference Detected"
        };

        /// <summary>
        /// Source not compatible Timer and Event Latch Output block values to store in a dictionary
        /// </summary>
        Dictionary<IConvertible, IConvertible> sourceTimerEventLatchOutputBlockValues = new Dictionary<IConvertible, IConvertible>()
        {
            { "Timer 6", "Not Connected" },
            { "Timer 7", "Not Connected" },
            { "Timer 8", "Not Connected" },
            { "Timer 9", "Not Connected" },
            { "Timer 10", "Not Connected" },
            { "Timer 11", "Not Connected" },
            { "Timer 12", "Not Connected" },
            { "Timer 13", "Not Connected" },
            { "Timer 14", "Not Connected" },            
            { "Timer 15", "Not Connected" },
            { "Event Latch 1", "Event Latch" },
            { "Event Latch 2", "Not Connected" },
            { "Event Latch 3", "Not Connected" }
        };

        /// <summary>
        /// Target not compatible names values to store in a dictionary
        /// </summary>
        Dictionary<IConvertible, IConvertible> targetEnumValuesToReplace = new Dictionary<IConvertible, IConvertible>
        {
            { "Analog Comparator 1", "Analog Compare 1" },
            { "Analog Comparator 2", "Analog Compare 2" },
            { "Analog Comparator 3", "Analog Compare 3" },
            { "Analog Comparator 4", "Analog Compare 4" },
            { "Analog Comparator 5", "Analog Compare 5" },    
            { "Analog Comparator 6", "Analog Compare 6" },
            { "Analog Comparator 7", "Analog Compare 7" },
            { "Analog Comparator 8", "Analog Compare 8" },
            { "Analog Comparator 9", "Analog Compare 9" },
            { "Analog Comparator 10", "Analog Compare 10" },
            { "Analog Input 01", "Analog Input 1" },
            { "Analog Input 02", "Analog Input 2" },
            { "Analog Input 03", "Analog Input 3" },
            { "Analog Input 04", "Analog Input 4" },
            { "Analog Input 05", "Analog Input 5" },
            { "Analog Input 06", "Analog Input 6" },
            { "Analog Input 07", "Analog Input 7" },
            { "Analog Input 08", "Analog Input 8" },
            { "Analog Input 09", "Analog Input 9" },
            { "Trip Time Mon 1 Alarm", "Trip Time Monitor 1" },
            { "Trip Time Mon 2 Alarm", "Trip Time Monitor 2" },
            { "Speed Probe Open Wire", "Speed Probe Open Wire Trip" },
            { "Auto Sim. Speed Test", "Auto Sim Speed Active" },
            { "Periodic Ovrspd Test", "Auto Sequence Test Active" },
            { "Acceleration RM", "Accel RM" }
        };

        /// <summary>
        /// Variables to be used in Differencie Detection to Analog Redundancy Management blocks conversion
        /// </summary>
        List<int> sourceIndexesAssigned = new List<int>();
        /// <summary>
        /// Filled in ascending index order; the n-th free target index receives the n-th assigned
        /// source index.
        /// </summary>
        List<int> targetIndexesToAssign = new List<int>();
        /// <summary>
        /// Keyed by source output block name; Add throws on a duplicate, so each source block must
        /// be converted at most once.
        /// </summary>
        Dictionary<string, string> outputBlockValuesAssigned = new Dictionary<string, string>();

        // Constructor and Methods
    
        public SpecialConversionManager(ConverterData converterData, List<ISidDifference> differences, SettingsConversionMap mapDocument, ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            _converterData = converterData;
            _differences = differences;
            _mapDocument = mapDocument;
            _settingsAccess = settingsAccess; 
            _userMessages = userMessages;          
        }

        /// <summary>
        /// Determines if the Target SID was developed between MSM 4827 and 4923
        /// </summary>
        bool IsTargetSidMathFunctions()
        {
            var targetSID = _mapDocument.SidTarget.ID;
            // A substring match, so any specification ID that contains this number counts as the
            // target.
            if (targetSID.Contains("5418-7351"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if the Source SID was developed between MSM 4827 and 4923
        /// </summary>
        bool IsSourceSidMathFunctions()
        {
            var sourceSID = _converterData.SourceSidSpecification;
            if (sourceSID.Contains("5418-7351"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if the Source SID was developed between MSM 4747 and 4827
        /// </summary>
        bool IsSourceSidVotedInputs()
        {
            var sourceSID = _converterData.SourceSidSpecification;
            // Either the numbered specification or the descriptive name identifies this source
            // family.
            if (sourceSID.Contains("5418-6349") || sourceSID.Contains("ProTechMSM Dev for Voted Inputs"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if the Source SID was developed between MSM 4484 and 4664
        /// </summary>
        bool IsSourceSidOlderThanVotedInputs()
        {
            var sourceSID = _converterData.SourceSidSpecification;
            if (sourceSID.Contains("5418-3827") || sourceSID.Contains("MicroNetSM Version"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if the parameter name contains a special conversion requirement
        /// </summary>
        bool SpecialConversionRequired(ParameterConversion parameter, string phrase)
        {
            if (parameter.ParameterName.Contains(phrase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Evaluates if the parameter name was assigned, in source or, where asked, in target
        /// </summary>
        bool IsAssigned(string parameterName, string valueOfNotAssigned, bool inTarget = false)
        {            
            // Compares the text form of the source or the converted target value; any value other
            // than the given one counts as assigned.
            BasicSetting setting = inTarget ? _settingsAccess.TargetBasicSetting(parameterName) : _settingsAccess.SourceBasicSetting(parameterName);
            if(setting.Value.ToString() == valueOfNotAssigned)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Add source indexes used from code to respective lists
        /// </summary>
        void FindSourceIndexesAssigned()
        {
            // One Difference Detection block for each entry of sourceOutputBlockValues.
            int lengthOfSourceArray = sourceOutputBlockValues.Length - 1;
            string valueOfNotAssigned = "Not Used";

            for (int index = 0; index <= lengthOfSourceArray; index++)
            {                
                // Builds for example "...DifferenceDetection[4].Input", to which "[0]" or "[1]" is
                // appended below.
                string sourceParameterName = sourceParameterPrefix + "[" + (index).ToString() + "].Input";

                // If at least one of the inputs are connected, the output block needs to be converted
                if (IsAssigned(sourceParameterName + "[0]", valueOfNotAssigned) || IsAssigned(sourceParameterName + "[1]", valueOfNotAssigned))
                {
                    sourceIndexesAssigned.Add(index);
                }
            }            
        }

        /// <summary>
        /// Search target for indexes to assign conversions from code
        /// </summary>
        void FindTargetIndexesToAssign()
        {
            // Find the indexes in target that still not assigned 
            // The length of array must be 15 so the source list must have 15 items or less
            int lengthOfTargetArray = targetOutputBlockValues.Length - 1;
            string valueOfNotAssigned = "Not Used";

            for (int index = 0; index <= lengthOfTargetArray; index++)
            {
                string targetParameterName = targetParameterPrefix + "[" + (index).ToString() + "].Input";

                // If all inputs are not connected, the output block is available to be converted
                if (!IsAssigned(targetParameterName + "[0]", valueOfNotAssigned, true) && !IsAssigned(targetParameterName + "[1]", valueOfNotAssigned, true) && !IsAssigned(targetParameterName + "[2]", valueOfNotAssigned, true))
                {
                    targetIndexesToAssign.Add(index);
                }
            }
        }

        /// <summary>
        /// Converts source Difference Detection blocks to target Analog Redundancy Management blocks
        /// </summary>
        void ConvertDifferenceDetectionBlocks()
        {
            // Both searches must run before the loop, which pairs the two lists by position.
            FindSourceIndexesAssigned();
            FindTargetIndexesToAssign();

            int countIndexesToAssign = targetIndexesToAssign.Count;
            int countConvertIndexes = sourceIndexesAssigned.Count;

            // Convert the blocks. ASSUMPTION: we cannot assure that the indexes order are the same from source to target.
            // In some cases, the source index can be 5 and the target index can be 3. Conversion must also consider that
            for (int countIndex = 0; countIndex < countConvertIndexes; countIndex++)
            {
                int sourceIndex = sourceIndexesAssigned[countIndex];

                // Convert only if it exists an index in target that is not assigned
                if (countIndex < countIndexesToAssign)
                {
                    int targetIndex = targetIndexesToAssign[countIndex];

                    // Eventhough the while here looks like a map, the map method is not used
                    foreach (KeyValuePair<string, string> parameter in parameterSuffixes)
                    {
                        string sourceParameterValueName = sourceParameterPrefix + "[" + (sourceIndex).ToString() + "]." + parameter.Key;
                        // The key and value of the suffix pair are both used: the key builds the
                        // source name and the value the target name.
                        string targetParameterValueName = targetParameterPrefix + "[" + (targetIndex).ToString() + "]." + parameterSuffixes[parameter.Key];
                        _settingsAccess.AddTargetBasicSetting(targetParameterValueName, _settingsAccess.SourceBasicSetting(sourceParameterValueName).Value);
                    }                                      

                    // Add values to output list - value assigned in source and target
                    outputBlockValuesAssigned.Add(sourceOutputBlockValues[sourceIndex], targetOutputBlockValues[targetIndex]);           

                    // Convert target constant parameter values
                    foreach (KeyValuePair<string, IConvertible> parameter in targetParameterConstantValues)
                    {                        
                        string targetParameterValueName = targetParameterPrefix + "[" + (targetIndex).ToString() + "]." + parameter.Key;
                        _settingsAccess.AddTargetBasicSetting(targetParameterValueName, targetParameterConstantValues[parameter.Key]);
                    }      

                    // Inform user
                    _userMessages.AddInformation("Difference Detection block " + (sourceIndex + 1).ToString() + " converted to Analog Redundancy Management block " + (targetIndex + 1).ToString());
                }
                else
                {
                    // Inform not converted by errors
                    _userMessages.AddError("Difference Detection block " + (sourceIndex + 1).ToString() + " cannot be converted. All Analog Redundancy Management blocks assigned in Target");                                                
                }
            }
        }

        /// <summary>
        /// Enable the logic based on the mapping log in a new conversion
        /// </summary>
        void ConvertCompareBlocks()
        {            
            // Find the indexes in target that still not connected            
            int lengthOfTargetArray = 15 - 1;
            string targetParameterName = "ServiceToolDatabase.ConfigData.CfgLogicParams.AnalogCompare";

            for (int index = 0; index <= lengthOfTargetArray; index++)
            {
                string sourceParameterName = targetParameterName + "[" + (index).ToString() + "].Input";

                // Check if the setting exists in source
                if (_settingsAccess.SourceSettingNames.Contains(sourceParameterName))
                {
                    // Enable the logic in target with the same source value only it's Not Connected
                    if(_settingsAccess.TargetBasicSetting(sourceParameterName).Value.ToString() == "Not Connected")
                    {
                        _settingsAccess.AddTargetBasicSetting(targetParameterName + "[" + (index).ToString() + "].OffLevel", "Not Connected");
                        _settingsAccess.AddTargetBasicSetting(targetParameterName + "[" + (index).ToString() + "].OnLevel", "Not Connected");
                    }                    
                }
            }
        }

        /// <summary>
        /// Maps an Enum value to the equivalent useful value (when exists)
        /// </summary>
        IConvertible MapEnumValue(IConvertible sourceParameterValue)
        {
            // method map based on contains method used only in compare and event latch blocks
            IConvertible targetParameterValue = sourceParameterValue;
            // Matches by substring, so "Timer 1" would also match "Timer 10"; only keys from 6 up
            // are listed. When several keys match, the last one in iteration order wins.
            foreach (KeyValuePair<IConvertible, IConvertible> parameter in sourceTimerEventLatchOutputBlockValues)
            {
                if (sourceParameterValue.ToString().Contains(parameter.Key.ToString()))
                {
                    targetParameterValue = parameter.Value.ToString();
                }
            }

            // method map based on equality used in other blocks
            if (targetEnumValuesToReplace.ContainsKey(sourceParameterValue.ToString()))
            {
                targetParameterValue = targetEnumValuesToReplace[sourceParameterValue.ToString()];
            }

            return targetParameterValue;
        }

        /// <summary>
        /// Modifies the Event Latch block to the target values when the enable logic is selected in a new conversion
        /// </summary>
        void ConvertEventLatchBlock()
        {
            // The loop reads source Input[0] to Input[24]; indexes absent from the source are
            // skipped.
            int totalOfInputs = 25; // The length of array Input must be 25
            // The source has the Event Latch as element [0] of an array, while the target name has
            // no index.
            string sourceParameterName = "ServiceToolDatabase.ConfigData.EventLatchParams[0]";
            string targetParameterName = "ServiceToolDatabase.ConfigData.EventLatchParams";
            string sourceParameterValueName, targetParameterValueName;
            IConvertible parameterValue, targetValue;

            // For Input with array
            for (int index = 0; index < totalOfInputs; index++)
            {
                sourceParameterValueName = sourceParameterName + ".Input[" + (index).ToString() + "]";
                targetParameterValueName = targetParameterName + ".Input[" + (index).ToString() + "]";
                if (_settingsAccess.SourceSettingNames.Contains(sourceParameterValueName))
                {                    
                    parameterValue = _settingsAccess.SourceBasicSetting(sourceParameterValueName).Value;
                    targetValue = MapEnumValue(parameterValue);                    

                    _settingsAccess.AddTargetBasicSetting(targetParameterValueName, targetValue);                    
                }
            }

            // For ResetInput without array
            sourceParameterValueName = sourceParameterName + ".ResetInput";
            targetParameterValueName = targetParameterName + ".ResetInput";
            if (_settingsAccess.SourceSettingNames.Contains(sourceParameterValueName))
            {
                parameterValue = _settingsAccess.SourceBasicSetting(sourceParameterValueName).Value;
                targetValue = MapEnumValue(parameterValue);

                _settingsAccess.AddTargetBasicSetting(targetParameterValueName, targetValue);
            }
        }

        /// <summary>
        /// Efectivelly removes warnings created in Doc Log
        /// </summary>
        void RemoveOlderMessages(string phrase)
        {
            ConversionMessages conversionMessages = (ConversionMessages)_userMessages;
            List<ConversionMessages.Message> messages = conversionMessages.Messages;

            // Stepping the index back after a removal keeps the next message, which has moved into
            // the current slot, from being skipped.
            for (int messageIndex = 0; messageIndex < messages.Count; messageIndex++)
            {
                ConversionMessages.Message message = messages[messageIndex];
                var messageType = message.MessageType;
                if (messageType == ConversionMessages.MessageType.Warning)
                {
                    string warningMessage = message.Description;
                    // Matching by substring means a shorter parameter name also removes warnings
                    // for longer names that contain it.
                    if (warningMessage.Contains(phrase))
                    {
                        messages.Remove(message);
                        messageIndex--;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces Difference Detection output block value in target
        /// </summary>
        void ReplaceDifferenceDetectionBlockValue(string parameterName)
        {
            IConvertible parameterValue = _settingsAccess.SourceBasicSetting(parameterName).Value;
            if (outputBlockValuesAssigned.ContainsKey(parameterValue.ToString()))
            {
                _settingsAccess.AddTargetBasicSetting(parameterName, outputBlockValuesAssigned[parameterValue.ToString()]);                                
            }
        }

        /// <summary>
        /// Replaces Timer and Event Latch output block values when developed in an old SID and it is not connected out in target in target
        /// </summary>
        void ReplaceTimerEventLatchBlockValue(string parameterName)
        {                      
            // get the parameter value
            IConvertible parameterValue = _settingsAccess.SourceBasicSetting(parameterName).Value;

            // compare with the dictionary content         
            foreach (KeyValuePair<IConvertible, IConvertible> value in sourceTimerEventLatchOutputBlockValues)
            {
                if (parameterValue.ToString().Contains(value.Key.ToString()))
                {
                    _settingsAccess.AddTargetBasicSetting(parameterName, value.Value.ToString());
                    // Show specialized message in case of empty values
                    RemoveOlderMessages(parameterName);
                    if (value.Value.ToString() == "Not Connected")
                    {
                        _userMessages.AddError(parameterName + ": Source value: \"" + parameterValue.ToString() + "\" is not available in Target and must be corrected");
                        _userMessages.AddInformation(parameterName + ": Source block \"" + value.Key.ToString() + "\" is not available in Target and was removed");
                    }
                    else
                    {
                        // Show general message in case of normal values
                        _userMessages.AddWarning(parameterName + ": Source value modified based on the Target default value from: \"" + parameterValue.ToString() + "\" to: \"" + value.Value.ToString() + "\"");
                    }          
                }
            }
        }

        /// <summary>
        /// Replaces general target names developed in SIDs between MSM 4827 and MSM 4923 and when converted to target MSM 4747 or older
        /// </summary>
        void ReplaceTargetEnumValues(string parameterName)
        {            
            // The value is stored as a string so that dictionary lookup uses string equality
            // against the string keys.
            IConvertible parameterValue = _settingsAccess.SourceBasicSetting(parameterName).Value.ToString();     

            if(targetEnumValuesToReplace.ContainsKey(parameterValue))
            {
                _settingsAccess.AddTargetBasicSetting(parameterName, targetEnumValuesToReplace[parameterValue]);
                RemoveOlderMessages(parameterName);
                _userMessages.AddWarning(parameterName + ": Source value modified based on the Target value from: \"" + parameterValue.ToString() + "\" to: \"" + targetEnumValuesToReplace[parameterValue].ToString() + "\"");
            }
        }
        /// <summary>
        /// Replaces None compatible values enumerator names in target (source is compatible from what is implemented in doc for almost all blocks)
        /// </summary>
        void ReplaceOutputBlockValues()
		{
			foreach (ParameterConversion difference in _differences)
			{
				// All three replacements run in order on the same parameter and can each write the
				// target value. A later one that matches overwrites an earlier one.
				if (_settingsAccess.SourceSettingNames.Contains(difference.ParameterName))
				{					
					ReplaceDifferenceDetectionBlockValue(difference.ParameterName);
					ReplaceTimerEventLatchBlockValue(difference.ParameterName);
					ReplaceTargetEnumValues(difference.ParameterName);
				}
			}
		}

        /// <summary>
        /// Generate device error when start is Not Connected
        /// </summary>
        void ConvertAutoStart()
        {
            string sourceParameter = "ServiceToolDatabase.ConfigData.AutoSequenceTestParams.ContinueInput";
            string targetParameter = "ServiceToolDatabase.ConfigData.AutoSequenceTestParams.StartInput";

            // Check if the setting exists in source
            if (_settingsAccess.SourceSettingNames.Contains(sourceParameter))
            {
                // Any connected Continue Input is reported, because it has no equivalent on the
                // target Start Input.
                if (_settingsAccess.SourceBasicSetting(sourceParameter).Value.ToString() != "Not Connected")
                {
                    _userMessages.AddError(targetParameter + ": Target value set to: \"Not Connected\". Set the correct value. The Continue Input from Source cannot be mapped to a new value if it is used");
                }
            }
        }

        /// <summary>
        /// Convert the SpeedLoss to the new speed as % of speed (old logic was based on a % of rpm)
        /// </summary>
        void ConvertSuddenSpeedLoss(double originalSpeedLoss)
        {
            string gearRatioParameter = "ServiceToolDatabase.ConfigData.SpeedSenseParams.GearRatio";
            string numberOfTeethParameter = "ServiceToolDatabase.ConfigData.SpeedSenseParams.NrOfGearTeeth";
            // Parsed with the invariant culture so a decimal point is read the same way under any
            // regional settings.
            double gearRatio = _settingsAccess.SourceBasicSetting(gearRatioParameter).Value.ToDouble(CultureInfo.InvariantCulture);
            double numberofTeeth = _settingsAccess.SourceBasicSetting(numberOfTeethParameter).Value.ToDouble(CultureInfo.InvariantCulture);
            string suddenSpeedLossParameter = "ServiceToolDatabase.ConfigData.SpeedSenseParams.SpeedLossThreshold";
            IConvertible suddenSpeedLossNew;

            // Gear ration is not yet assigned
            if(gearRatio == 0 || numberofTeeth == 0)
            {
                suddenSpeedLossNew = originalSpeedLoss;
            }
            else
            {
                // rpm % = RPM / (gear ratio x number of teeth)
                suddenSpeedLossNew = 60 * originalSpeedLoss / (gearRatio * numberofTeeth);
            }
            // Convert target to new target value
            _settingsAccess.AddTargetBasicSetting(suddenSpeedLossParameter, suddenSpeedLossNew.ToDouble(CultureInfo.InvariantCulture));
        }
        
        // Process

        public void Process()
        {
            // If target is not equal O5_3.xxxx after MSM 4827 then no special conversion needed
            if (!IsTargetSidMathFunctions() || IsSourceSidMathFunctions())
			{
                // Exit method. No special conversion needed
                return;
			}

            // Source conversion to convert of compare blocks to enable in the target if it was connected
            // No need to convert the compare blocks when the SID is after voted inputs support
            if (IsSourceSidOlderThanVotedInputs() || IsSourceSidVotedInputs())
            {
                ConvertCompareBlocks();
            }

			// Fixed source threshold values used for the recalculation, one for each source
			// family.
			int originalSpeedLossInRev = 100;  
			int originalSpeedLossInRpm = 200;   

			if (IsSourceSidOlderThanVotedInputs())
			{
                ConvertSuddenSpeedLoss(originalSpeedLossInRev);
                ConvertEventLatchBlock();
            }


			if(IsSourceSidVotedInputs())
            {
				ConvertAutoStart();
				ConvertDifferenceDetectionBlocks();                
				// For the SID developed when Voted Inputs was implemented, the speed loss is based on a RPM different from normal but
				// the value is still added to the same placeholder as previous SIDs
				ConvertSuddenSpeedLoss(originalSpeedLossInRpm);                
			}

			// Target conversion to names and to locations
			ReplaceOutputBlockValues();  	            
        }
    }
}
