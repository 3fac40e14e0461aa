using System;
using System.Drawing;
using System.Windows.Forms;

namespace JoinFS
{
	/// <summary>
	/// Written for the build (no file held it): the objects window of the View menu. Like
	/// AircraftForm's list, it lists the simulator's objects that are not aircraft (boats and
	/// vehicles) with their owner, model, kind and distance and bearing from the user's aircraft.
	/// </summary>
	public class ObjectsForm : Form
	{
		MainForm main;

		DataGridView objectGrid = new DataGridView();

		public ObjectsForm(MainForm main)
		{
			this.main = main;

			Text = "JoinFS: Objects";
			ClientSize = new Size(600, 300);
			objectGrid.AllowUserToAddRows = false;
			objectGrid.AllowUserToDeleteRows = false;
			objectGrid.ReadOnly = true;
			objectGrid.RowHeadersVisible = false;
			objectGrid.MultiSelect = false;
			objectGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			objectGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
			objectGrid.Dock = DockStyle.Fill;
			objectGrid.Columns.Add("ColOwner", "Owner");
			objectGrid.Columns.Add("ColModel", "Model");
			objectGrid.Columns.Add("ColType", "Type");
			objectGrid.Columns.Add("ColDistance", "Distance");
			objectGrid.Columns.Add("ColBearing", "Bearing");
			Controls.Add(objectGrid);

			Load += new EventHandler(ObjectsForm_Load);
			FormClosing += new FormClosingEventHandler(ObjectsForm_FormClosing);
		}

		/// <summary>
		/// Rebuilds the list from the simulator's objects.
		/// </summary>
		public void UpdateList()
		{
			objectGrid.Rows.Clear();
			lock (main)
			{
				ðõä.èåì userPosition = main.sim.userAircraft != null ? main.sim.userAircraft.ïõèëõøáà : null;
				foreach (ðõä.ãúä obj in main.sim.aircrafts)
				{
					if (obj is ðõä.éùáàöåÿõ)
					{
						continue;
					}

					string owner;
					if (obj.owner == ðõä.ãúä.Owner.æãùúÿæë)
					{
						owner = main.network.GetNodeDisplayString(obj.îòõóçëéðö);
					}
					else if (obj.owner == ðõä.ãúä.Owner.íîåìôçãü)
					{
						owner = "(R)";
					}
					else
					{
						owner = "(A)";
					}

					string distance = "-";
					string bearing = "-";
					ðõä.èåì position = obj.ïõèëõøáà;
					if (userPosition != null && position != null)
					{
						// positions are in radians; GGD gives metres and GGB radians, as in AircraftForm
						distance = (D3DLink.GGD(position.âééÿûñüïû, position.òôñïïûíã, userPosition.âééÿûñüïû, userPosition.òôñïïûíã) * 0.00053995680346).ToString("N2") + " nm";
						bearing = ((int)(D3DLink.GGB(userPosition.âééÿûñüïû, userPosition.òôñïïûíã, position.âééÿûñüïû, position.òôñïïûíã) * 180.0 / Math.PI)).ToString("D3");
					}

					objectGrid.Rows.Add(owner, obj.ìèÿþàñëòìü, obj is ðõä.éúçá ? "Boat" : "Vehicle", distance, bearing);
				}
			}
		}

		/// <summary>
		/// The main window's periodic update (5 s timer).
		/// </summary>
		public void UpdateDisplay()
		{
			if (Visible)
			{
				UpdateList();
			}
		}

		void ObjectsForm_Load(object sender, EventArgs e)
		{
			UpdateList();
		}

		void ObjectsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A user close only hides the window, so the View menu can show it again.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
		}
	}
}
