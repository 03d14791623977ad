/*
 * Generates an endless vertical field of star data ahead of the background camera and draws the
 * visible part with a pool of prefab instances. Each Update spawns stars up to the camera top plus
 * a margin and drops stars far below the camera. Each LateUpdate then shifts every star by its own
 * parallax share of the camera's Y movement. It then maps the visible stars, in list order, onto
 * pooled GameObjects. Stars exist only as Star structs in _allStars, and which pooled instance
 * shows which star can change every frame.
 */
using System.Collections.Generic;
using System.Linq;
using Beldaria.Utility;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ProjectSwing.Background
{
    public class StarSpawner : MonoBehaviour
    {
        /// <summary>
        /// Stars more than this many units below the camera Y are removed from _allStars.
        /// </summary>
        private const float CLEAN_UP_DIST = 1000.0f;

        [SerializeField] private GameObject _prefab;
        [SerializeField] private Sprite[] _sprites;
        [SerializeField] private float _zPos;
        [SerializeField] private float _maxX;
        [SerializeField] private float _minSpawnInterval;
        [SerializeField] private float _maxSpawnInterval;
        [SerializeField] private float _spawnMargin;
        /// <summary>
        /// Fraction, clamped to 0–1 by OnValidate, by which a star's scale may vary either way
        /// around _scaleMultiplier.
        /// </summary>
        [SerializeField] private float _randomScale;
        [SerializeField] private float _scaleMultiplier = 1;
        /// <summary>
        /// Share of the camera's movement that a star follows. A factor of 1 keeps the star fixed
        /// on screen, and 0 keeps it fixed in world space.
        /// </summary>
        [SerializeField] private float _minParallaxFactor;
        [SerializeField] private float _maxParallaxFactor;
        [SerializeField] private bool _scaleBasedOnParallax;
        /// <summary>
        /// Exponent applied to (1 - parallax factor) when _scaleBasedOnParallax is set.
        /// </summary>
        [SerializeField] private float _parallaxScaleVariance = 1;
        [SerializeField] private bool _controlSortingOrder;

        private struct Star
        {
            public float x;
            public float y;
            public float scale;
            public float parallaxFactor;
            public Sprite sprite;
        }

        /// <summary>
        /// World Y at which SpawnRemaining places the next star.
        /// </summary>
        private float _nextSpawnPos;
        /// <summary>
        /// Star data in spawn order. Star is a struct, so ApplyParralax writes each modified copy
        /// back into the list.
        /// </summary>
        private readonly List<Star> _allStars = new List<Star>();
        private readonly List<GameObject> _starInstances = new List<GameObject>();

        private Camera _camera;
        /// <summary>
        /// Camera Y from the previous LateUpdate. It is null before the first one, so no parallax
        /// is applied on that frame.
        /// </summary>
        private float? _prevCamPos;

        private void OnValidate()
        {
            _randomScale = Mathf.Clamp01(_randomScale);
            _minParallaxFactor = Mathf.Clamp01(_minParallaxFactor);
            _maxParallaxFactor = Mathf.Clamp01(_maxParallaxFactor);
        }

        private void Awake()
        {
            _camera = GameObject.FindWithTag("BackgroundCamera").GetComponent<Camera>();
            
            float screenBoundary = -_camera.orthographicSize - _spawnMargin;
            // Starts one random interval below the bottom of the view, so the initial pass fills
            // the whole screen and not just the area above it.
            _nextSpawnPos = screenBoundary - Random.Range(_minSpawnInterval, _maxSpawnInterval);
            SpawnRemaining(true);
        }

        private void Update()
        {
            SpawnRemaining();
            CleanupStars();
        }
        
        private void LateUpdate()
        {
            ApplyParralax();
            RenderStars();
        }

        private void SpawnRemaining(bool initialSpawning = false)
        {
            var camTop = _camera.transform.position.y + _camera.orthographicSize + _spawnMargin;

            // Stars are placed in rising Y order; parallax may later change that order.
            while (camTop > _nextSpawnPos)
            {
                var pos = new Vector3(Random.Range(-_maxX, _maxX), _nextSpawnPos, _zPos);
                var parallaxFactor = Random.Range(_minParallaxFactor, _maxParallaxFactor);
                
                // For example, _scaleMultiplier 1 and _randomScale 0.2 give a scale between 0.8
                // and 1.2.
                var scale = _scaleMultiplier + _scaleMultiplier * Random.Range(-_randomScale, _randomScale);
                
                // A higher parallax factor gives a smaller star. For example, factor 0.75 with
                // variance 1 multiplies the scale by 0.25.
                if (_scaleBasedOnParallax)
                    scale *= Mathf.Pow(1 - parallaxFactor, _parallaxScaleVariance);
                
                List<Sprite> sprites = null;

                // With more than two sprites, the previous star's sprite is removed from the
                // choices, so neighbouring stars differ. With two or fewer sprites, a sprite may
                // repeat.
                if (_sprites.Length > 2 && _allStars.Count > 0)
                {
                    var prevSprite = _allStars.Last().sprite;
                    sprites = _sprites.ToList();
                    sprites.Remove(prevSprite);
                }

                var sprite = sprites != null ? sprites.GetRandomElement() : _sprites.GetRandomElement();
                
                var star = new Star
                {
                    x = pos.x,
                    y = pos.y,
                    sprite = sprite,
                    scale = scale,
                    parallaxFactor = parallaxFactor
                };

                _allStars.Add(star);

                // During the initial fill, the gap after a star is multiplied by (1 - parallax
                // factor). For example, factor 0.6 with a drawn interval of 10 advances only 4
                // units. Later spawns use the full interval.
                var depthFactor = initialSpawning ? 1 - parallaxFactor : 1;

                _nextSpawnPos += Random.Range(_minSpawnInterval, _maxSpawnInterval) * depthFactor;
            }
        }

        private void ApplyParralax()
        {
            var camPos = _camera.transform.position.y;
            
            if (_prevCamPos != null)
            {
                for (var i = 0; i < _allStars.Count; i++)
                {
                    var star = _allStars[i];
                    // For example, with factor 0.3 and a camera rise of 10, the star rises 3 and
                    // so drifts 7 units down the screen.
                    star.y += star.parallaxFactor * (camPos - _prevCamPos.Value);
                    _allStars[i] = star;
                }
            }
                
            _prevCamPos = camPos;
        }

        private void RenderStars()
        {
            // The visible band is the camera view extended by _spawnMargin on both sides, the same
            // top edge that SpawnRemaining fills up to.
            var minVisible = _camera.transform.position.y - _camera.orthographicSize - _spawnMargin; 
            var maxVisible = _camera.transform.position.y + _camera.orthographicSize + _spawnMargin; 

            // index counts the stars drawn so far and also serves as the pool slot, so the first N
            // visible stars take the first N instances.
            var index = 0;
            foreach (var star in _allStars)
            {
                if(star.y < maxVisible && star.y > minVisible)
                {
                    var pos = new Vector3(star.x, star.y, _zPos);
                    var go = GetInstance(pos, index);
                    index++;
                    
                    // The star's scale multiplies the prefab's own scale, so the prefab's base
                    // size is kept.
                    go.transform.localScale = _prefab.transform.localScale * star.scale;
                    
                    var spriteRenderer = go.GetComponentInChildren<SpriteRenderer>();
                    spriteRenderer.sprite = star.sprite;
                    // Stars with a higher parallax factor sort further back. For example, factor
                    // 0.25 gives sorting order -25.
                    if (_controlSortingOrder)
                        spriteRenderer.sortingOrder = Mathf.FloorToInt(-star.parallaxFactor * 100);
                }
            }
            
            // Deactivate unused instances
            for (var i = index; i < _starInstances.Count; i++)
                _starInstances[i].gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns pool slot index, either reusing an existing instance (moved and reactivated) or
        /// instantiating a new one parented under this spawner. RenderStars raises index by one per
        /// call, so a new instance always lands exactly at that slot.
        /// </summary>
        private GameObject GetInstance(Vector3 position, int index)
        {
            GameObject go;

            if (_starInstances.Count > index)
            {
                go = _starInstances[index];
                go.transform.position = position; 
                go.gameObject.SetActive(true);
            }
            else
            {
                go = Instantiate(_prefab, position, Quaternion.identity);
                go.transform.parent = transform;
                _starInstances.Add(go);
            }

            return go;
        }

        /// <summary>
        /// Removes every star more than CLEAN_UP_DIST below the camera, wherever it stands in the
        /// list, since parallax can move a star past the ones spawned after it.
        /// </summary>
        private void CleanupStars()
        {
            var camPos = _camera.transform.position.y;
            
            _allStars.RemoveAll(star => camPos - star.y > CLEAN_UP_DIST);
        }
    }
}
