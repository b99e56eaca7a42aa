using Elrivia.Collections;

namespace Elrivia.Plc
{
    /// <summary>
    /// Raised by a view whenever what its graphic draws has changed.
    /// </summary>
    public delegate void AppearanceChangedEventHandler();

    /// <summary>
    /// View of one placed block. It holds the display state (selection, errors, found, simulation)
    /// and one view per connection point, and turns the input of its graphic into events.
    /// </summary>
    public class BlockView : ConnectableView<BlockView>
    {
        private readonly BasicCollection<ConnectionPointView> connectionPoints = new BasicCollection<ConnectionPointView>();
        private readonly FindSourceDescriptionDelegate sourceDescriptionFinder;
        private bool hasCompilationError;
        private bool showErrors;
        private bool showFound;

        public BlockView( BlockInstantiation block, FindSourceDescriptionDelegate sourceDescriptionFinder )
        {
            this.Block = block;
            this.sourceDescriptionFinder = sourceDescriptionFinder;

            foreach( ConnectionPoint connectionPoint in block.ConnectionPoints )
            {
                this.OnConnectionPointAdded( connectionPoint );
            }

            block.ConnectionPoints.Added += this.OnConnectionPointAdded;
            block.ConnectionPoints.Removed += this.OnConnectionPointRemoved;
            block.Moved += ( movedBlock, position ) => this.OnAppearanceChanged();
            block.SequenceNumberChanged += ( changedBlock, sequenceNumber ) => this.OnAppearanceChanged();
            block.ConfigurationChanged += changedBlock => this.OnConfigurationChanged();
            block.PropertyValueChanged += ( changedBlock, property ) => this.OnConfigurationChanged();
            block.AllSequenceNumberChanged += this.OnAllSequenceNumberChanged;
        }

        public delegate void ChangedEventHandler();

        public delegate void RequestEventHandler( BlockView blockView );

        /// <summary>
        /// The block's configuration or one of its property values has changed.
        /// </summary>
        public event ChangedEventHandler Changed;

        /// <summary>
        /// A renumbering of the sequence has finished.
        /// </summary>
        public event ChangedEventHandler SequenceChanged;

        public event RequestEventHandler RequestBringToFront;

        public event RequestEventHandler RequestFindBlocks;

        public event RequestEventHandler RequestHideFoundBlocks;

        /// <summary>
        /// Canvas units per diagram unit that the block graphics draw with.
        /// </summary>
        public static double Scaling { get; set; }

        public BlockInstantiation Block { get; }

        public BlockType Type => this.Block.Block.Type;

        /// <summary>
        /// The block's position in diagram units.
        /// </summary>
        public Position Position => this.Block.Position;

        public IReadCollection<ConnectionPointView> ConnectionPoints => this.connectionPoints;

        /// <summary>
        /// Where the block's signal comes from, or null when no finder was given.
        /// </summary>
        public string SourceDescription => this.sourceDescriptionFinder == null ? null : this.sourceDescriptionFinder( this.Block );

        public LinkLabelManager LinkLabelManager { get; set; }

        public UserParameterManager UserParameterManager { get; set; }

        public bool HasCompilationError
        {
            set { this.SetAndNotify( ref this.hasCompilationError, value ); }
        }

        /// <summary>
        /// Pushed on to the connection point views as well.
        /// </summary>
        public bool ShowErrors
        {
            set
            {
                this.showErrors = value;

                foreach( ConnectionPointView connectionPointView in this.connectionPoints )
                {
                    connectionPointView.ShowError = value;
                }

                this.OnAppearanceChanged();
            }
        }

        /// <summary>
        /// True while errors are shown and the last compilation found one in this block.
        /// </summary>
        public bool IsShowingError => this.showErrors && this.hasCompilationError;

        public bool ShowFound
        {
            get { return this.showFound; }
            set { this.SetAndNotify( ref this.showFound, value ); }
        }

        /// <summary>
        /// Blocks are similar when they are made from the same kind of block: same type, ID and
        /// name.
        /// </summary>
        public bool IsBlockSimilar( BlockView other )
        {
            return this.Type == other.Type &&
                   this.Block.Block.ID == other.Block.Block.ID &&
                   this.Block.Block.Name == other.Block.Block.Name;
        }

        public void NotifyRequestBringToFront()
        {
            if( this.RequestBringToFront != null )
            {
                this.RequestBringToFront( this );
            }
        }

        public void NotifyRequestFindBlocks()
        {
            if( this.RequestFindBlocks != null )
            {
                this.RequestFindBlocks( this );
            }
        }

        public void NotifyRequestHideFoundBlocks()
        {
            if( this.RequestHideFoundBlocks != null )
            {
                this.RequestHideFoundBlocks( this );
            }
        }

        private void OnConnectionPointAdded( ConnectionPoint connectionPoint )
        {
            var connectionPointView = new ConnectionPointView( connectionPoint, false );

            connectionPointView.ShowError = this.showErrors;
            this.connectionPoints.Add( connectionPointView );
        }

        private void OnConnectionPointRemoved( ConnectionPoint connectionPoint )
        {
            foreach( ConnectionPointView connectionPointView in this.connectionPoints )
            {
                if( connectionPointView.ConnectionPoint == connectionPoint )
                {
                    this.connectionPoints.Remove( connectionPointView );
                    break;
                }
            }
        }

        private void OnConfigurationChanged()
        {
            this.OnAppearanceChanged();

            if( this.Changed != null )
            {
                this.Changed();
            }
        }

        private void OnAllSequenceNumberChanged()
        {
            if( this.SequenceChanged != null )
            {
                this.SequenceChanged();
            }
        }
    }
}
