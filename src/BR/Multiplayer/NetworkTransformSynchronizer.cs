/*
 * Replicates a transform's local position, rotation and scale from host to clients. On each host
 * Update, FilterComponentsToSend compares the current values with the last ones sent and sets bit
 * 0, 1 or 2 for each that moved past its send threshold. SerializeFilteredComponents then writes a
 * rising int timestamp, the bit mask and only the flagged parts, and Send broadcasts it
 * unreliably. Clients drop packets whose timestamp is not newer than the last one, store the
 * flagged parts as samples, and every frame InterpolateTransform eases the transform toward those
 * samples.
 */
using System.IO;
using UnityEngine;
using PrinoNex.UNet;

namespace BR.Multiplayer
{
	public class NetworkTransformSynchronizer : NetworkEntityComponent
	{
		[SerializeField]
		private float m_positionSendThreshold = 0.01f;
		[SerializeField]
		private float m_positionErrorThreshold = 0.1f;
		[SerializeField]
		private float m_rotationSendThreshold = 0.1f;
		[SerializeField]
		private float m_rotationErrorThreshold = 0.5f;
		[SerializeField]
		private float m_scaleSendThreshold = 0.01f;
		[SerializeField]
		private float m_scaleErrorThreshold = 0.05f;

		/// <summary>
		/// Rate at which the blend factor grows per second; at 60 fps it gains about 0.25 per
		/// frame.
		/// </summary>
		[SerializeField]
		private float m_interpolationStrenght = 15f;

		private Vector3 m_lastSentPosition;
		private Vector3 m_lastSentScale;
		private Quaternion m_lastSentRotation;

		private Vector3 m_samplePosition;
		private Vector3 m_sampleScale;
		private Quaternion m_sampleRotation;

		/// <summary>
		/// On the host this counts packets sent, and on a client it holds the newest accepted;
		/// starting at -1 makes the first packet 0.
		/// </summary>
		private int m_lastTimeStamp = -1;
		private float m_interpolationTimer;

		public Vector3 samplePosition { get { return m_samplePosition; } set { m_samplePosition = value; } }
		public Vector3 sampleScale { get { return m_sampleScale; } set { m_sampleScale = value; } }
		public Quaternion sampleRotation { get { return m_sampleRotation; } set { m_sampleRotation = value; } }

		protected virtual void Start()
		{
			RegisterToNetwork();

			// Samples begin at the current values, so a client stays in place until the first
			// packet arrives.
			m_samplePosition = this.transform.localPosition;
			m_sampleRotation = this.transform.localRotation;
			m_sampleScale = this.transform.localScale;
			m_lastTimeStamp = -1;
		}
		protected virtual void OnDestroy()
		{
			UnregisterToNetwork();
		}

		protected virtual void Update()
		{
			if(network.isHost)
			{
				Send();
			}
			else
			{
				InterpolateTransform(Time.deltaTime);
			}
		}

		public virtual void Send()
		{
			byte[] data = SerializeFilteredComponents();

			// Null means nothing crossed a threshold, so no packet is sent that frame.
			if(data != null)
			{
				this.network.Send(sharedMessageId, data, false, clientIdTarget: "broadcast");
			}
		}

		public virtual byte[] SerializeFilteredComponents()
		{
			byte[] result = null;

			byte filterByte = FilterComponentsToSend();

			if(filterByte != 0)
			{
				// The largest packet is 4 + 1 + 12 + 16 + 12 = 45 bytes, within the initial
				// capacity.
				MemoryStream ms = new MemoryStream(50);
				BinaryWriter writer = new BinaryWriter(ms);

				writer.Write(++m_lastTimeStamp);
				writer.Write(filterByte);

				if ((filterByte & (1 << 0)) != 0)
				{
					WritePosition(writer, this.transform.localPosition);
					// Last-sent values change only for parts actually sent, so small drifts add up
					// until they pass the threshold.
					m_lastSentPosition = this.transform.localPosition;
				}
				if ((filterByte & (1 << 1)) != 0)
				{
					WriteRotation(writer, this.transform.localRotation);
					m_lastSentRotation = this.transform.localRotation;
				}
				if ((filterByte & (1 << 2)) != 0)
				{
					WriteScale(writer, this.transform.localScale);
					m_lastSentScale = this.transform.localScale;
				}
				
				writer.Flush();
				writer.Close();

				result = ms.ToArray();
			}

			return result;
		}

		public virtual byte FilterComponentsToSend()
		{
			byte result = 0;

			// For example, moving 0.005 per frame against the 0.01 threshold sends position every
			// second frame.
			if ((this.transform.localPosition - m_lastSentPosition).magnitude >= m_positionSendThreshold)
			{
				result |= (1 << 0);
			}
			// Quaternion.Angle is in degrees, so the 0.1 threshold is a tenth of a degree.
			if (Quaternion.Angle(this.transform.localRotation, m_lastSentRotation) >= m_rotationSendThreshold)
			{
				result |= (1 << 1);
			}
			if ((this.transform.localScale - m_lastSentScale).magnitude >= m_scaleSendThreshold)
			{
				result |= (1 << 2);
			}

			return result;
		}

		public override void OnNetworkMessageReceived(string senderClientId, byte[] data)
		{
			if(!network.isHost)
			{
				MemoryStream ms = new MemoryStream(data);
				BinaryReader reader = new BinaryReader(ms);

				int currentTimeStamp = reader.ReadInt32();
				// Equal or older timestamps are ignored, so reordered packets cannot move the
				// transform backward.
				if(currentTimeStamp <= m_lastTimeStamp)
				{
					return; //Ignore old data
				}
				m_lastTimeStamp = currentTimeStamp;

				byte filterByte = reader.ReadByte();

				if ((filterByte & (1 << 0)) != 0)
				{
					m_samplePosition = ReadPosition(reader);
				}
				if ((filterByte & (1 << 1)) != 0)
				{
					m_sampleRotation = ReadRotation(reader);
				}
				if ((filterByte & (1 << 2)) != 0)
				{
					m_sampleScale = ReadScale(reader);
				}

				// A new sample restarts the blend from 0.
				m_interpolationTimer = 0f;

				reader.Close();
			}
		}

		public virtual void InterpolateTransform(float renderDeltaTime)
		{
			// Each frame blends from the current value toward the sample with a growing factor.
			// Unity's Lerp and Slerp clamp it to 1, so the range 1 to 1.25 just snaps to the
			// sample.
			m_interpolationTimer = Mathf.Clamp(m_interpolationTimer + renderDeltaTime * m_interpolationStrenght, 0f, 1.25f);

			this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, m_samplePosition, m_interpolationTimer);
			this.transform.localRotation = Quaternion.Slerp(this.transform.localRotation, m_sampleRotation, m_interpolationTimer);
			this.transform.localScale = Vector3.Lerp(this.transform.localScale, m_sampleScale, m_interpolationTimer);
		}

		/// <summary>
		/// The write and read methods must keep the same x, y, z (then w) order, since the packet
		/// carries no field tags.
		/// </summary>
		public virtual void WritePosition(BinaryWriter writer, Vector3 position)
		{
			writer.Write(position.x);
			writer.Write(position.y);
			writer.Write(position.z);
		}
		public virtual void WriteRotation(BinaryWriter writer, Quaternion rotation)
		{
			writer.Write(rotation.x);
			writer.Write(rotation.y);
			writer.Write(rotation.z);
			writer.Write(rotation.w);
		}
		public virtual void WriteScale(BinaryWriter writer, Vector3 scale)
		{
			writer.Write(scale.x);
			writer.Write(scale.y);
			writer.Write(scale.z);
		}

		public virtual Vector3 ReadPosition(BinaryReader reader)
		{
			float x = reader.ReadSingle();
			float y = reader.ReadSingle();
			float z = reader.ReadSingle();
			return new Vector3(x, y, z);
		}
		public virtual Quaternion ReadRotation(BinaryReader reader)
		{
			float x = reader.ReadSingle();
			float y = reader.ReadSingle();
			float z = reader.ReadSingle();
			float w = reader.ReadSingle();
			return new Quaternion(x, y, z, w);
		}
		public virtual Vector3 ReadScale(BinaryReader reader)
		{
			float x = reader.ReadSingle();
			float y = reader.ReadSingle();
			float z = reader.ReadSingle();
			return new Vector3(x, y, z);
		}

		/// <summary>
		/// Copies thresholds, samples and last-sent values, but leaves the target's m_lastTimeStamp
		/// unchanged.
		/// </summary>
		public virtual void CopyTo(NetworkTransformSynchronizer obj)
		{
			base.CopyTo(obj);

			obj.m_interpolationStrenght = m_interpolationStrenght;
			obj.m_interpolationTimer = m_interpolationTimer;
			obj.m_lastSentPosition = m_lastSentPosition;
			obj.m_lastSentRotation = m_lastSentRotation;
			obj.m_lastSentScale = m_lastSentScale;
			obj.m_positionErrorThreshold = m_positionErrorThreshold;
			obj.m_positionSendThreshold = m_positionSendThreshold;
			obj.m_rotationErrorThreshold = m_rotationErrorThreshold;
			obj.m_rotationSendThreshold = m_rotationSendThreshold;
			obj.m_samplePosition = m_samplePosition;
			obj.m_sampleRotation = m_sampleRotation;
			obj.m_sampleScale = m_sampleScale;
			obj.m_scaleErrorThreshold = m_scaleErrorThreshold;
			obj.m_scaleSendThreshold = m_scaleSendThreshold;
		}
	}
}
