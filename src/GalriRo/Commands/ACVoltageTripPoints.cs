/*
 * Builds and parses the word messages that read and write four AC voltage trip points, each ended
 * by the CommandBase checksum. The properties hold unscaled values: they are multiplied by
 * SCALE_FACTOR when building a set command and divided by it when parsing a get reply, so values
 * survive a round trip exactly.
 */
using System;
using System.Collections.Generic;

namespace GalriRo.Commands
{
    public class ACVoltageTripPoints : CommandBase
    {
        #region Constants
        /// <summary>
        /// Factor between the unscaled property values and the raw words on the wire; for example
        /// 120 becomes 12960 in a set command.
        /// </summary>
        private const int SCALE_FACTOR = 108;
        private const int SET_ACS_VOLTAGE_TRIP_POINT_CMD = 0x508;
        private const int GET_ACS_VOLTAGE_TRIP_POINT_CMD = 0x109;
        private const int GET_AC_TRIP_POINTS_RESPONSE_CMD = 0x5F6;
        private const int SET_ACS_VOLTAGE_TRIP_POINT_RESPONSE_CMD = 0x2F7;
        public const int MAX_UNSCALED_VOLTAGE = 296;
        public const int MIN_UNSCALED_VOLTAGE = 2;
        #endregion Constants

        #region Constructors
        public ACVoltageTripPoints() { }

        public ACVoltageTripPoints(int unScaledVrmsHigh, int unScaledVrmsHigh2, int unScaledVrmsLow,
            int unScaledVrmsLow2, string ipAddress)
        {
            this.IpAddress = ipAddress;
            this.UnScaledVrmsHigh2 = unScaledVrmsHigh2;
            this.UnScaledVrmsLow = unScaledVrmsLow;
            this.UnScaledVrmsLow2 = unScaledVrmsLow2;
            this.UnScaledVrmsHigh = unScaledVrmsHigh;
        }
        #endregion Constructors

        #region Properties
        public int UnScaledVrmsHigh { get; set; }
        public int UnScaledVrmsLow2 { get; set; }
        public int UnScaledVrmsLow { get; set; }
        public int UnScaledVrmsHigh2 { get; set; }
        #endregion Properties

        #region Public Methods
        public List<ushort> CreateGetCommand()
        {
            // The get request is just the command word, and the checksum added below makes it two
            // words.
            List<ushort> commandBuffer = new List<ushort>()
            {
                Convert.ToUInt16(GET_ACS_VOLTAGE_TRIP_POINT_CMD)
            };
            CreateCheckSum(commandBuffer);
            return commandBuffer;
        }

        public override bool ProcessCommand(List<ushort> command)
        {
            const int RESPONSE_LENGTH = 6;

            // ValidateChecksum returns false on an empty list, so command[0] is read only when at
            // least one word exists. Six words are the response code, four trip points and the
            // checksum.
            if (!ValidateChecksum(command) || command[0] != GET_AC_TRIP_POINTS_RESPONSE_CMD
                || command.Count != RESPONSE_LENGTH)
            {
                return false;
            }
            //we are expecting to receive 4 unsigned 16bit values from the zallatro
            this.UnScaledVrmsHigh  = command[1] / SCALE_FACTOR;
            this.UnScaledVrmsHigh2 = command[2] / SCALE_FACTOR;
            this.UnScaledVrmsLow   = command[3] / SCALE_FACTOR;
            this.UnScaledVrmsLow2  = command[4] / SCALE_FACTOR;
            return true;
        }

        public List<ushort> CreateSetCommand()
        {
            // Convert.ToUInt16 throws OverflowException when a product is negative or above 65535:
            // 606 gives 65448 and fits, while 607 gives 65556 and throws.
            List<ushort> commandBuffer = new List<ushort>()
            {
                Convert.ToUInt16(SET_ACS_VOLTAGE_TRIP_POINT_CMD),
                Convert.ToUInt16(UnScaledVrmsHigh * SCALE_FACTOR),
                Convert.ToUInt16(UnScaledVrmsHigh2 * SCALE_FACTOR),
                Convert.ToUInt16(UnScaledVrmsLow * SCALE_FACTOR),
                Convert.ToUInt16(UnScaledVrmsLow2 * SCALE_FACTOR)
            };
            CreateCheckSum(commandBuffer);
            return commandBuffer;
        }

        public bool ProcessSetCommand(List<ushort> command)
        {
            const int RESPONSE_LENGTH = 3;

            //returns true when the response string from the zallatro is bad
            if (!ValidateChecksum(command))
            {
                return true;
            }

            // Passing the checksum test implies at least one word, so command[0] cannot be out of
            // range here.
            if(command[0] == SET_ACS_VOLTAGE_TRIP_POINT_RESPONSE_CMD && command.Count == RESPONSE_LENGTH)
            {
                //everything is ok with the response string
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion Public Methods
    }
}
