using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace CyneNorServer
{
	/// <summary> Informations sur une table de jeu (pour la page des tables en ligne) </summary>
	[Serializable]
	[DataContract]
	public class TableSummary : INotifyPropertyChanged
	{
		public const int MaxPlayerRingTable = 10;

		/// <summary> Numéro unique identifiant la table </summary>
		[DataMember(Order=1)]
		public int Id { get; set; }

		public bool Deleted { get;set; }

		[DataMember(Order=2)]
		/// <summary> True: la partie a commencée </summary>
		public bool Started { get; set; }

		/// <summary> Nom de la table </summary>
		[DataMember(Order=3)]
		public string Name { get; set; }

		/// <summary> Unité monétaire utilisée (cf. Currency.xaml.cs) </summary>
		[DataMember(Order=4)]
		public Currency Currency { get; set; }

		/// <summary> La petite blinde à l'ouverture de la table </summary>
		[DataMember(Order = 5)]
		public long Blind { get; set; }

		[DataMember(Order = 50)]
		public long Ante { get; set; }

		[DataMember(Order = 51)]
		public long BringIn { get; set; }

		[DataMember(Order = 52)]
		public bool IsStraddle { get; set; }

		[DataMember(Order=53)]
		public int BountyRing { get; set; }

		[DataMember(Order=54)]
		public bool IsRabbitHunting { get; set; }

		[DataMember(Order=25, EmitDefaultValue=false)]
		public int TakeSeatMin { get; set; }

		[DataMember(Order=26, EmitDefaultValue=false)]
		public int TakeSeatMax { get; set; }

		[DataMember(Order=27, EmitDefaultValue=false)]
		public int TakeSeatDefault { get; set; }

		/// <summary>Enumérateur indiquant s'il s'agit d'une table en limit, no-limit ou pot-limit</summary>
		[DataMember(Order = 6)]
		public LimitType Limit { get; set; }

		/// <summary>Enumérateur indiquant si il s'agit d'une cash game ou d'un tournoi</summary>
		[DataMember(Order=7)]
		public TableType Type { get; set; }
        [DataMember(Order = 45)]
        public VariantType2 Variant2 { get; set; }

		/// <summary>Enumérateur indiquant si il s'agit d'un 7 stud ou d'un holdem, omaha, high low...</summary>
		[DataMember(Order=15)]
		[Obsolete("The variant field was replaced with Variant2")]
		public VariantType Variant { get; set; }

#pragma warning disable 612,618
		[Obsolete("This field is now combined with Variant2")]
		[DataMember(Order = 39, EmitDefaultValue=false)]
		public bool IsHiLo;
#pragma warning restore 612,618
		/// <summary> True si le mot de passe est défini </summary>
		[DataMember(Order = 14, EmitDefaultValue=false)]
		public bool HasPassword { get; set; }

		/// <summary> Contient le mot de passe uniquement sur le serveur </summary>
		private string _Password;
		public string Password
		{
			set
			{
				HasPassword = !string.IsNullOrWhiteSpace(value);
				_Password = value;
			}
			get
			{
				return _Password;
			}
		}
		private readonly HashSet<int> _idMembersWithPasswordValidated = new HashSet<int>();

		/// <summary> Nombre max de joueur autorisé </summary>
		[DataMember(Order = 18)]
		public int MaxPlayers { get; set; }

		/// <summary> True si la table n'est visible que par les amis </summary>
		[DataMember(Order = 20, EmitDefaultValue=false)]
		public bool IsPrivate { get; set; }

		/// <summary> Teinte de la table (0 à 255, voir HueUtil) </summary>
		[DataMember(Order = 21, EmitDefaultValue=false)]
		public int Color { get; set; }

		private bool _imSitOnTheTable;
		/// <summary> True si j'ai un joueur à cette table </summary>
		[DataMember(Order = 22)]
		public bool ImSitOnTheTable
		{
			get
			{
				return _imSitOnTheTable;
			}
			set
			{
				if (_imSitOnTheTable != value)
				{
					_imSitOnTheTable = value;
					OnPropertyChanged("ImSitOnTheTable");
				}
			}
		}

		private bool _isLocked;
		[DataMember(Order = 42)]
		public bool IsLocked
		{
			get { return _isLocked; }

			set
			{
				if (_isLocked != value)
				{
					_isLocked = value;
					OnPropertyChanged("IsLocked");
				}
			}
		}

		/// <summary> True si la table est une table rapide </summary>
		[DataMember(Order = 37, EmitDefaultValue=false)]
		public bool IsFast { get; set; }

		/// <summary> True si les joueurs sont anonymes </summary>
		[DataMember(Order = 38, EmitDefaultValue=false)]
		public bool IsAnonymous { get; set; }

		/// <summary> Options de la table </summary>
		[Flags]
		public enum TableOption
		{
			NoFeesOnRebuyAndAddOn = 1,
			R2TAlwaysOn = 1 << 1,
			MakeDeal = 1 << 2,
			OnlyTicket = 1 << 3,
			CannotUnregister = 1 << 4,
			ReEntry = 1 << 5,
			SyncronizedBreak = 1 << 6,
			RandomSeat = 1 << 7
		}
		[DataMember(Order = 40, EmitDefaultValue=false)]
		public TableOption Options { get; set; }

		/// <summary> Description affichée à la table (modifiable en cours de partie) </summary>
		[DataMember(Order = 43)]
		public string Description { get; set; }

		/// <summary> Extension de la description (lu dans le fichier de la table en tournoi) </summary>
		[DataMember(Order=44, EmitDefaultValue=false)]
		public string DescriptionExt { get; set; }

		public bool OptionR2TAlwaysOn { get { return Options.HasFlag(TableOption.R2TAlwaysOn); } }

		public bool OptionRandomSeat { get { return Options.HasFlag(TableOption.RandomSeat); } }

		/// <summary> Liste des dealers de la table sous la forme p01|p02|p03 </summary>
		[DataMember(Order=41, EmitDefaultValue = false)]
		public string Dealers { get; set; }

		/// <summary> True si on peut tipper sur cette table </summary>
		[DataMember(EmitDefaultValue = false)]
		public bool CanTip { get { return !string.IsNullOrWhiteSpace(Dealers); } }


		/// <summary> Nombre de joueurs actuellement assis </summary>
		private int _PlayerCount;
		[DataMember(Order=9, EmitDefaultValue=false)]
		public int PlayerCount
		{
			get
			{
				return _PlayerCount;
			}
			set
			{
				if (_PlayerCount != value)
				{
					_PlayerCount = value;
					OnPropertyChanged("PlayerCount");
					OnPropertyChanged("PlayerCountLobby");
				}
			}
		}

		/// <summary> Récupère le nombre de joueur avec PlayerCount/MaxPlayer </summary>
		public string PlayerCountLobby => $"{PlayerCount}/{MaxPlayers}";

		/// <summary> Pot moyen gagné au flop </summary>
		private long _AveragePot;
		[DataMember(Order = 10, EmitDefaultValue = false)]
		public long AveragePot
		{
			get
			{
				return _AveragePot;
			}
			set
			{
				if (_AveragePot != value)
				{
					_AveragePot = value;
					OnPropertyChanged("AveragePot");
					OnPropertyChanged("AveragePotStr");
				}
			}
		}

		/// <summary> Blind minimum à l'ouverture du jeu </summary>
		public string BlindStr { get { return Formatting.FormatNumberWithUnit(Blind, this.Currency, FormatingMode.None); } }

		public string BlindsStr
		{
			get
			{
				var res = Formatting.FormatNumberWithUnit(Blind, this.Currency, FormatingMode.SkipDecimalIfZero) + "/"
								  + Formatting.FormatNumberWithUnit(Blind * 2, this.Currency, FormatingMode.SkipDecimalIfZero);
				if (Ante!=0)
					res+="/"+Formatting.FormatNumberWithUnit(Ante, this.Currency, FormatingMode.SkipDecimalIfZero);
				if (BringIn!=0)
					res+="/"+Formatting.FormatNumberWithUnit(BringIn, this.Currency, FormatingMode.SkipDecimalIfZero);
				return res;
			}
		}

		/// <summary> BB = 2 * Blind </summary>
		public long BB => Blind*2;

		/// <summary> Chaîne avec AvgPot formaté </summary>
		public string AveragePotStr
		{
			get
			{
				return Formatting.FormatNumberWithUnit(AveragePot, this.Currency, FormatingMode.None);
			}
		}

		private int _PlayerFlop;
		/// <summary> Pourcentage de coup vu au flop </summary>
		[DataMember(Order = 11, EmitDefaultValue = false)]
		public int PlayerFlop
		{
			get
			{
				return _PlayerFlop;
			}
			set
			{
				if (_PlayerFlop != value)
				{
					_PlayerFlop = value;
					OnPropertyChanged("PlayerFlop");
				}
			}
		}

		/// <summary> Vitesse d'action de la table en main par heure </summary>
		private int _handPerHour;
		[DataMember(Order = 12, EmitDefaultValue = false)]
		public int HandPerHour
		{
			get
			{
				return _handPerHour;
			}
			set
			{
				if (_handPerHour != value)
				{
					_handPerHour = value;
					OnPropertyChanged("HandPerHour");
				}
			}
		}

		public string SpeedLobby => CyneNor.Dic.Get(IsFast ? "GlobalSpeedFast" : "GlobalSpeedNormal", null);

		/// <summary> Extension jouée sur cette table </summary>
		public string VariantName
		{
			get
			{
                return VariantTypeUtil.TypeToString(Variant2);
			}
		}

		/// <summary> Nombre de joueur en attente </summary>
		private int _WaitingList;
		[DataMember(Order = 13, EmitDefaultValue=false)]
		public int WaitingList
		{
			get
			{
				return _WaitingList;
			}
			set
			{
				if (_WaitingList != value)
				{
					_WaitingList = value;
					OnPropertyChanged("WaitingList");
				}
			}
		}

		/// <summary> Nom des joueurs dans la WaitingList </summary>
		[DataMember(Order = 16, EmitDefaultValue = false)]
		public List<string> WaitingListName { get; set; }

		/// <summary> Tooltip donnant les infos du mode de limite </summary>
		public string LimitStr
		{
			get
			{
				switch (Limit)
				{
					case LimitType.NoLimit:
						return "NL";
					case LimitType.FixedLimit:
						return "FL";
					case LimitType.PotLimit:
						return "PL";
					default:
						return "?";
				}
			}
		}

		[DataMember(Order = 17)]
		public Extension Ext;
		/// <summary> Extension data </summary>
		[DataContract]
		[Serializable]
		public class Extension
		{
			/// <summary> Les personnes autorisées à voir et rejoindre la table visible </summary>
			[DataMember(Order = 1, EmitDefaultValue = false)]
			public HashSet<int> VisibleOnlyTo { get; set; }

			/// <summary> Id du rake schedule associé à la table </summary>
			[DataMember(Order=2, EmitDefaultValue=false)]
			public int IdRakeSchedule { get; set; }

			/// <summary> Set a cap on account repurchases. Example: Level1=5000$, Level2=10000$ then put Cap=10000</summary>
			[DataMember(Order=3, EmitDefaultValue=false)]
			public long Cap { get; set; }

			/// <summary> Template de varian mixed à utiliser </summary>
			[DataMember(Order=4, EmitDefaultValue=false)]
			public List<int> MixedVariantRotateIdTemplate;

			/// <summary> Change the variant of the mixed game every N hands </summary>
			[DataMember(Order=5, EmitDefaultValue=false)]
			public int MixedVariantRotateEvery;

			/// <summary> Don't allow a classic game</summary>
			[DataMember(Order=6, EmitDefaultValue=false)]
			public bool MixedOnly;
		}

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		public int SortingCategory
		{
			get
			{
				if (PlayerCount == 0)
					return 4;
				
				if (PlayerCount == MaxPlayers)
					return -1;

				if (PlayerCount == 1)
					return 2;

				return 1;
			}
		}

		/// <summary> Retourne true si le mot de passe est validé (optimise les temps de réponses pour mettre en cache le fait que le joueur a validé le mdp) </summary>
		public bool CheckPassword(int idMember, string password)
		{
			if (!HasPassword)
				return true;
			
			if (_idMembersWithPasswordValidated.Contains(idMember))
				return true;
			
			if (password == Password)
			{
				_idMembersWithPasswordValidated.Add(idMember);
				return true;
			}

			return false;
		}

		/// <summary> Retourne true si le joueur demandé est protégé par un PWD et que son info n'est pas déjà dans le cache </summary>
		public bool IsProtectedForMember(int idMember)
		{
			if (!HasPassword)
				return false;
			
			if (_idMembersWithPasswordValidated.Contains(idMember))
				return false;
			
			return true;
		}


		[JsonProperty]
		public bool IsAccessLimited => Ext?.VisibleOnlyTo?.Count > 0;

		public override string ToString() => $"{Name} #{Id}";

		/// <summary> Met à jour les données non temps réel passée en paramètre </summary>
		public void CopyDataFrom(TableSummary summary)
		{
			Name = summary.Name;
			Description = summary.Description;
			DescriptionExt = summary.DescriptionExt;
			Variant2 = summary.Variant2;
#pragma warning disable 612,618
			Variant = summary.Variant;
			IsHiLo = summary.IsHiLo;
#pragma warning restore 612,618
			PlayerCount = summary.PlayerCount;
			AveragePot = summary.AveragePot;
			PlayerFlop = summary.PlayerFlop;
			HandPerHour = summary.HandPerHour;
			IsFast = summary.IsFast;
			Started = summary.Started;
			WaitingList = summary.WaitingList;
			WaitingListName = summary.WaitingListName;
			Limit = summary.Limit;
			HasPassword = summary.HasPassword;
			MaxPlayers = summary.MaxPlayers;
			IsPrivate = summary.IsPrivate;
			Color = summary.Color;
			ImSitOnTheTable = summary.ImSitOnTheTable;
			IsLocked = summary.IsLocked;
			IsAnonymous = summary.IsAnonymous;
			Options = summary.Options;
			Dealers = summary.Dealers;
		}
	}
}
