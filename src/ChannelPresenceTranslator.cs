/*
 * Turns a Lync contact into a list of per-channel presence entries for the notification service.
 * Translate reads the contact's capability flags and checks four media: audio, phone audio,
 * instant messaging and video. It adds an entry for a medium only when the contact supports it
 * both peer to peer and through a conferencing unit. Each entry gets its channel from
 * GetChannelType, its state from the contact's current availability through
 * GetChannelPresenceState, and the contact URI, and one verbose log line is written per entry
 * through the service locator's logger.
 */
using System;
using Galdevia.UCA.PresenceNotificationService.Contract.Enums;
using Galdevia.UCA.PresenceNotificationService.Contract.Interfaces;
using LyncAddin;
using LyncAddin.LyncNativeInterfaces;
using Microsoft.Lync.Model;
using System.Collections.Generic;
using CommonServiceLocator;
using Galdevia.UCA.Logger;
using System.Diagnostics;

namespace Lync2010Addin
{
    /// <summary>
    /// Utility Class to Translate Lync data into channelPresence information
    /// </summary>
    public static class ChannelPresenceTranslator
    {
        /// <summary>
        /// Used to calculate lync contact presence data.
        /// </summary>
        /// <param name="contact"></param>
        /// <returns></returns>
        public static List<IChannelPresence> Translate(Contact contact)
        {
            // Stays empty and is still returned when the contact has none of the four capability
            // pairs, so callers get an empty list rather than null.
            List<IChannelPresence> retValue = new List<IChannelPresence>();

            // Capabilities come back as an object and are cast to the flags enum so HasFlag can
            // test the individual bits.
            var type = (ContactCapabilities)contact.GetContactInformation(ContactInformationType.Capabilities);


            // Both flags must be present; a contact with AudioPeerToPeer but not AudioPeerToMcu
            // gets no audio entry. Entries are appended in the fixed order audio, phone, chat,
            // video.
            if (type.HasFlag(ContactCapabilities.AudioPeerToPeer) && type.HasFlag(ContactCapabilities.AudioPeerToMcu))
            {
                ChannelPresence audioPc = GetChannelPresence(contact, GetChannelType(ContactCapabilities.AudioPeerToPeer));
                retValue.Add(audioPc);
            }

            if (type.HasFlag(ContactCapabilities.PhoneAudioPeerToPeer) && type.HasFlag(ContactCapabilities.PhoneAudioPeerToMcu))
            {
                ChannelPresence phonePc = GetChannelPresence(contact, GetChannelType(ContactCapabilities.PhoneAudioPeerToPeer));
                retValue.Add(phonePc);
            }

            if (type.HasFlag(ContactCapabilities.InstantMessagingPeerToPeer) && type.HasFlag(ContactCapabilities.InstantMessagingPeerToMcu))
            {
                ChannelPresence chatPc = GetChannelPresence(contact, GetChannelType(ContactCapabilities.InstantMessagingPeerToPeer));
                retValue.Add(chatPc);
            }

            if (type.HasFlag(ContactCapabilities.VideoPeerToPeer) && type.HasFlag(ContactCapabilities.VideoPeerToMcu))
            {
                ChannelPresence videoPc = GetChannelPresence(contact, GetChannelType(ContactCapabilities.VideoPeerToPeer));
                retValue.Add(videoPc);
            }

            return retValue;
        }

        private static ChannelPresence GetChannelPresence(Contact contact, CommunicationChannel type)
        {
            // Availability is read again for each channel, so the entries built in one Translate
            // call normally share the same state.
            ChannelPresence retValue = new ChannelPresence();
            ILogger theLogger = ServiceLocator.Current.GetInstance<ILogger>();
            theLogger.Write(TraceEventType.Verbose, "CapabilityType=" + type);
            retValue.Channel = type;
            retValue.State = GetChannelPresenceState((int)contact.GetContactInformation(ContactInformationType.Availability));
            retValue.Contact = contact.Uri;
            return retValue;
        }

        /// <summary>
        /// Either the peer-to-peer or the MCU flag of a medium maps to the same channel; the
        /// comparison is by equality, so a combined flag value or any other capability returns
        /// NotSet.
        /// </summary>
        private static CommunicationChannel GetChannelType(ContactCapabilities type)
        {
            if (type == ContactCapabilities.AudioPeerToPeer
                || type == ContactCapabilities.AudioPeerToMcu)
            {
                return CommunicationChannel.Audio;
            }
            else if (type == ContactCapabilities.PhoneAudioPeerToPeer
                    || type == ContactCapabilities.PhoneAudioPeerToMcu)
            {
                return CommunicationChannel.PhoneAudio;
            }
            else if (type == ContactCapabilities.InstantMessagingPeerToPeer
                    || type == ContactCapabilities.InstantMessagingPeerToMcu)
            {
                return CommunicationChannel.InstantMessage;
            }
            else if (type == ContactCapabilities.VideoPeerToPeer
                    || type == ContactCapabilities.VideoPeerToMcu)
            {
                return CommunicationChannel.Video;
            }
            else
            {
                return CommunicationChannel.NotSet;
            }
        }

        /// <summary>
        /// Each branch checks a half-open range from one ContactAvailability member up to the next,
        /// so values between named levels are classed with the level below them. For example, a
        /// value at or above Busy but below BusyIdle gives Unavailable, and one at or above
        /// TemporarilyAway but below Offline gives Away. Zero or a negative value matches no range
        /// and gives Unknown, while everything from Offline upward gives Offline.
        /// </summary>
        private static ChannelPresenceState GetChannelPresenceState(int availability)
        {
            // map Lync availability to PNS ChannelState  
            if (availability > 0 
                && availability < (int)ContactAvailability.FreeIdle)
            {
                return ChannelPresenceState.Available;
            }
            else if ( availability >= (int)ContactAvailability.FreeIdle 
                    && availability < (int)ContactAvailability.Busy)
            {
                return ChannelPresenceState.Available;
            }
            else if (availability >= (int)ContactAvailability.Busy 
                    && availability < (int)ContactAvailability.BusyIdle)
            {
                return ChannelPresenceState.Unavailable;
			}
			else if (availability >= (int)ContactAvailability.BusyIdle
					&& availability < (int)ContactAvailability.DoNotDisturb)
			{
				return ChannelPresenceState.Unavailable;
			}
			else if (availability >= (int)ContactAvailability.DoNotDisturb 
					&& availability < (int)ContactAvailability.TemporarilyAway)
			{
				return ChannelPresenceState.Unavailable;
			}
			else if (availability >= (int)ContactAvailability.TemporarilyAway 
					&& availability < (int)ContactAvailability.Away)
			{
				return ChannelPresenceState.Away;
            }
            else if (availability >= (int)ContactAvailability.Away
                    && availability < (int)ContactAvailability.Offline)
            {
                return ChannelPresenceState.Away;
            }
            else if (availability >= (int)ContactAvailability.Offline)
            {
                return ChannelPresenceState.Offline;
            }
            else
            {
                return ChannelPresenceState.Unknown;
            }
        }
    }
}
